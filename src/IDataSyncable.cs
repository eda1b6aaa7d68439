/// <summary>
/// Local load and save, plus a string form for network save and recovery.
/// </summary>
public interface IDataSyncable
{
    void LoadData();
    void SaveData();
    string NetSaveData();
    void RecoverFromNet(string data);
}
