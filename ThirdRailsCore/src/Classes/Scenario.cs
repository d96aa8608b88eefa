namespace ThirdRailsCore.Classes
{
    /// <summary>
    /// A scenario on disk, located by its folder.
    /// </summary>
    public class Scenario
    {
        public string ScenarioFilePath { get; set; }
    }
}
