// Stand-in for the TabTale SDK's IConfigData: a config table the SDK stores by table name and id.
namespace TabTale {

	public interface IConfigData {

		string GetTableName();

		string GetId();

		IConfigData Clone();
	}
}
