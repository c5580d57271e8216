/*
 * Instruments with implicit values 0 (Violin) to 6 (Viola), in the order declared.
 */
namespace ScaleTrainer.Enums
{
    public enum InstrumentEnum
    {
        Violin,
        Cello,
        Guitar,
        Ukelele,
        BassGuitar,
        Mandolin,
        Viola,
    }
}
