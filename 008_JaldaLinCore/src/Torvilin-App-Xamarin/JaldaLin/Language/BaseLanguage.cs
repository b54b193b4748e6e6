/*
 * BaseLanguage keeps EnglishLanguage's behavior and passes id to its constructor.
 */
namespace JaldaLin
{
    public class BaseLanguage: EnglishLanguage
    {
        public BaseLanguage(string id): base(id)
        {
        }
    }
}
