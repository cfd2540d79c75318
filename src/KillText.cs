/// <summary>
/// One kill-feed entry: the text shown and the seconds it has left.
/// </summary>
public class KillText
{
	public float timeRemained;

	public string str;
}
