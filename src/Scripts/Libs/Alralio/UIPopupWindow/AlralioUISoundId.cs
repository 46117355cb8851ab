/// <summary>
/// Integer ids for UI sounds, with None as 0 and one id per dialog exit sound.
/// </summary>
public class AlralioUISoundId
{
	public const int None = 0;
	public const int Click = 1;
	public const int Error = 2;
	public const int Close = 3;
	public const int Yes = 4;
	public const int No = 5;
}
