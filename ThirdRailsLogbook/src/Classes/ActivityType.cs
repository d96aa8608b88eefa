/*
 * Enumerates activity kinds; ActivityBase defaults to Freight, ActivityHelper picks others.
 */
using System;

namespace ThirdRailsLogbook.Classes
{
    /// <summary>
    /// Activity Type
    /// </summary>
    public enum ActivityType
    {
        Passenger,
        Freight,
        Shunt,
        RealDrive,
        NotSet
    }
}
