namespace JaldaLin
{
    public class ControllerError
    {
        public ControllerError(ControllerErrorType type, string description)
        {
            Type = type;
            Description = description;
        }

        public ControllerErrorType Type { get; }
        public string Description { get; }
    }
}
