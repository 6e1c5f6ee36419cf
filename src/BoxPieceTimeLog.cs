/// <summary>
/// Adds nothing to BaseTimeLog; its only state is the inherited load flag.
/// </summary>
public class BoxPieceTimeLog : BaseTimeLog
{
}
