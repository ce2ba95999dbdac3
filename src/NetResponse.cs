/// <summary>
/// Result of a network call: an error flag with its description, the response text, and a separate
/// network-error flag that stays false unless passed.
/// </summary>
public struct NetResponse
{
	public bool NetWorkError;

	public bool IsError;

	public string Error;

	public string Data;

	public NetResponse(bool error, string errDesc, string data, bool netError = false)
	{
		this.IsError = error;
		this.Error = errDesc;
		this.Data = data;
		this.NetWorkError = netError;
	}
}
