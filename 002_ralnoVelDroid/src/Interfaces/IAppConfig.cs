/*
 * Contract for three readable and writable string settings, Key1, Key2 and Key3.
 */
namespace ralnoVel.Droid.Interfaces
{
    public interface IAppConfig
    {
        string Key1 { get; set; }
        string Key2 { get; set; }
        string Key3 { get; set; }
    }
}
