namespace ThirdRailsZeus.Model
{
    /// <summary>
    /// How much fog an anchor brings.
    /// </summary>
    public enum FogMode
    {
        NoFog,
        LightFog,
        HeavyFog
    }
}
