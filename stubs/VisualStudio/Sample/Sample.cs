// Sample source for the Visual Studio stand-in: open it in the editor and press CTRL+Q.
namespace Sample
{
    /// <summary>
    /// Greets people by name.
    /// </summary>
    public class Greeter
    {
        public string Greet(string strName)
        {
            return "Hello, " + strName;
        }
    }
}
