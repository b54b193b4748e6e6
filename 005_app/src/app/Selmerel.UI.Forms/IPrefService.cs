namespace JaldaLin
{
    public interface IPrefService
    {
        string Get(string key, string defaultValue);

        bool Get(string key, bool defaultValue);

        int Get(string key, int defaultValue);

        long Get(string key, long defaultValue);

        float Get(string key, float defaultValue);

        void Set(string key, string value);

        void Set(string key, bool value);

        void Set(string key, int value);

        void Set(string key, long value);

        void Set(string key, float value);
    }
}
