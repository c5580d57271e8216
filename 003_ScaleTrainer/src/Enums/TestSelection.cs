/*
 * Three ways to choose test scales, valued 0 to 2 in the order declared.
 */
namespace ScaleTrainer.Enums
{
    public enum TestSelection
    {
        RandomNoRepeats,
        LowestScoreFirst,
        LeastPlayedFirst
    }
}
