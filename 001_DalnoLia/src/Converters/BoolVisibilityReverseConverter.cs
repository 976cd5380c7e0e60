namespace DalnoLia.Converters
{
    /// <summary>
    /// TrainingPage registers this class under the key "PastTrainingsDateVisibility" for the month
    /// headers of past trainings, and resets PastTrainingsDateVisibility.previousMonth before binding
    /// them: it is that converter, sharing its state.
    /// </summary>
    public class BoolVisibilityReverseConverter : PastTrainingsDateVisibility
    {
    }
}
