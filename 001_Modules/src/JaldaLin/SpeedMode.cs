namespace JaldaLin
{
    /// <summary>
    /// How an effect's speed is given (Effect.SpeedMode): static colours cross-fade, random effects run on time.
    /// </summary>
    public static class SpeedMode
    {
        public const int CrossFade = 1;
        public const int TimeBased = 2;
    }
}
