// Stand-in for the settings plug-in's ISettings (not served): only the overloads AppSettings calls.
namespace Plugin.Settings.Abstractions
{
    public interface ISettings
    {
        string GetValueOrDefault(string strKey, string strDefault);
        int GetValueOrDefault(string strKey, int intDefault);
        bool GetValueOrDefault(string strKey, bool blnDefault);
        double GetValueOrDefault(string strKey, double dblDefault);
        bool AddOrUpdateValue(string strKey, string strValue);
        bool AddOrUpdateValue(string strKey, int intValue);
        bool AddOrUpdateValue(string strKey, bool blnValue);
        bool AddOrUpdateValue(string strKey, double dblValue);
    }
}
