namespace WpfComponents.Enums
{
    /// <summary>
    /// The signature levels: a chemist signs first (level 1), a technical specialist second (level 2).
    /// </summary>
    public enum UserLevels
    {
        Chemist = 1,
        TechnicalSpecialist = 2
    }
}
