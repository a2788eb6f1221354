/// <summary>
/// Contains enums which are required by UI class in this project.
/// </summary>
public class StandardUIEnum
{
    /// <summary>
    /// Button colour styles; the _LC and _SOD suffixes group styles by edition.
    /// </summary>
    public enum StandardButtonStyle
    {
        GeneralYellow_LC,
        GeneralWhite_LC,
        GeneralBlack_SOD,
        GeneralRed_SOD,
        GeneralGreen_SOD,
        GeneralBrown_SOD,
        GeneralBlueWhite_LC,
        GeneralGrey_LC_S
    }
}
