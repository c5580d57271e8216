/*
 * Distinguishes major keys from minor keys; there are two values.
 */
namespace ralnoVel.Core.Enums.Music
{
    public enum KeyType
    {
        Major,
        Minor
    }
}
