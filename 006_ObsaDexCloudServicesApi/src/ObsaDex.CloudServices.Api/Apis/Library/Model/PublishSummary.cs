namespace ObsaDex.CloudServices.Api.Apis.Library.Model
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// A group of publishes of a destination (one folder of it).
    /// </summary>
    public class PublishSummary
    {
        public PublishSummary(long id, string title, string description, DateTime publish_time, DateTime modified_date)
        {
            Id = id;
            Title = title;
            Description = description;
            PublishTime = publish_time;
            ModifiedDate = modified_date;
            Summary = new List<Publish>();
        }

        public long Id { get; private set; }

        public string Title { get; private set; }

        public string Description { get; private set; }

        public DateTime PublishTime { get; private set; }

        public DateTime ModifiedDate { get; private set; }

        public List<Publish> Summary { get; private set; }
    }
}
