/*
 * Plain data object holding the text of a single assessment answer.
 */
namespace ObsaDex.CloudServices.Api.Apis.Assessment
{
    public class AssessmentAnswer
    {
        public string AnswerText { get; set; }
    }
}
