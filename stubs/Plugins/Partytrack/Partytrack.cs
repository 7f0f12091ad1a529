// Stand-in for the Party Track SDK's Partytrack (global namespace): not Party Track; records nothing and sends nothing.
public static class Partytrack
{
	public const string ClientID = "client_id";

	public static void start(int appId, string appKey) { }
	public static void setConfigure(string name, string value) { }
	public static void setCustomEventParameter(string name, string value) { }
	public static void sendEvent(int eventId) { }
	public static void sendPayment(string itemName, int itemNum, string currency, double price) { }
}
