namespace ThirdRailsCore.Helpers
{
    /// <summary>
    /// Unit conversions for distances and speeds.
    /// </summary>
    public static class TRGeoUtils
    {
        private const double KilometersPerMile = 1.609344;

        public static double MilesToKilometer(double miles)
        {
            return miles * KilometersPerMile;
        }
    }
}
