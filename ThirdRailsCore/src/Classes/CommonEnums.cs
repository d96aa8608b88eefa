namespace ThirdRailsCore.Classes
{
    /// <summary>
    /// Types of action that need to be taken during the time the coach is stopped
    /// </summary>
    public enum ActionType
    {
        /// <summary>
        /// The first member is the default, and new timetable rows start with it.
        /// </summary>
        LoadingPassenger,
        AddToFront,
        AddToBack,
        DropOffRailVehicle,
        Default,

        Other,

        FreightServiceFinished,
        FreightServiceStart
    }

    public enum AnnouncementLanguage
    {
        /// <summary>
        /// The spelling here is the member's real name, so renaming it would break its users.
        /// </summary>
        Englisch,
        German,
        Dutch,
        NotSupported
    }
}
