/// <summary>
/// A label whose text is set through its key.
/// </summary>
public class UILabelDynamic : UILabel
{
	public string TextKey
	{
		get
		{
			return text;
		}
		set
		{
			text = value;
		}
	}
}
