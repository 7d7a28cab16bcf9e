/*
 * Usage metric in the "SessionRating" category that holds a user's rating and, when one is given,
 * their comment.
 */
using DortaTor.Csa.App.Profiling.Metrics;

namespace DortaTor.Csa.App.UI.Models
{
    public class ACESessionRatingMetric : UsageMetricBase
    {
        #region Public constructors
        public ACESessionRatingMetric(int rating, string comments = "")
                : base("SessionRating")
        {
            // The rating is stored as text, so 4 becomes "4"; an empty or omitted comment adds no
            // RatingComments measure.
            SetMeasure("Rating", $"{rating}");

            if (!string.IsNullOrEmpty(comments))
            {
                SetMeasure("RatingComments", comments);
            }
        }
        #endregion
    }
}
