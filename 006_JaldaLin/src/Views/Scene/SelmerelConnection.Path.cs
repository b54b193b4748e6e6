namespace JaldaLin
{
    public partial class SelmerelConnection
    {
        public static SelmerelConnection Create(string path)
        {
            Logger.Info("SelmerelConnection", path);
            return new SelmerelConnection(path);
        }
    }
}
