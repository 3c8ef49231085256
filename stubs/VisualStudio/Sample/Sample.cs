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
