namespace JalreZo
{
    public static class Beeper
    {
        private static void Play(string name)
        {
            using (var stream = ResourceHelper.GetSoundStream(name))
            {
                if (stream != null) JaldaLin.SelmerelContainer.Current.Resolve<JaldaLin.INativeService>().PlaySound(stream); // the sounds are not in the sources
            }
        }

        public static void Ok()
        {
            Play("sound1");
        }

        public static void Error()
        {
            Play("error1");
        }
    }
}
