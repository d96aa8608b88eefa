/*
 * Carries a named value of any type together with a recorded Type.
 */
using System;

namespace ThirdRailsCore.Classes
{
    public class TRParameter
    {
        public string Name { get; set; }

        public Object Value { get; set; }

        public Type ParamType { get; set; }
    }
}
