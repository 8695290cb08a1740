namespace ObsaDex.CloudServices.Api.Apis.Library.Model
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// A group of publishes of a destination (one folder of it).
    /// </summary>
    public class PublishSummary
    {
        public PublishSummary(long id, string title, string description, DateTime publishTime, DateTime modifiedDate)
        {
            Id = id;
            Title = title;
            // Starts empty, never null; Id, Title and the list reference cannot be replaced from
            // outside.
            Summary = new List<Publish>();
        }

        public long Id { get; private set; }

        public string Title { get; private set; }

        public List<Publish> Summary { get; private set; }
    }
}
