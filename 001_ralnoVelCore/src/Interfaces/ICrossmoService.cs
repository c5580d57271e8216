namespace ralnoVel.Core.Interfaces
{
    /// <summary>
    /// Cross-promotion of the maker's other apps.
    /// </summary>
    public interface ICrossmoService
    {
    }
}
