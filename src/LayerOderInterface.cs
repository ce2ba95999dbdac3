/// <summary>
/// A panel kept by LayerOderManager; the back key goes to the top one.
/// </summary>
public interface LayerOderInterface
{
	void OnBack();
}
