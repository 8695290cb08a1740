/*
 * Data shapes for an analytics report on a piece of media: two lists of viewers, one for complete
 * views and one for any view, plus the media's duration, with per-viewer name, identifier,
 * percentage viewed and view count.
 */
using System;
using System.Collections.Generic;

namespace ObsaDex.CloudServices.Api.Apis.Assessment
{
    public class AnalyticsReportResponse
    {
        public List<AnalyticsViewer> UsersWithCompleteView { get; set; }
		public List<AnalyticsViewer> UsersWithAnyView { get; set; }
        public TimeSpan MediaDuration { get; set; }
    }

    public class AnalyticsViewer
    {
        public string ObsaDexId { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public decimal PercentViewed { get; set; }
        public int ViewCount { get; set; }
    }
}
