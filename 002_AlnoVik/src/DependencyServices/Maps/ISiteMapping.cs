namespace AlnoVik.DependencyServices.Maps
{
    /// <summary>
    /// Implemented per platform: shows the position in the maps app.
    /// </summary>
    public interface ISiteMapping
    {
        void ShowOnMap(string latitude, string longitude);
    }
}
