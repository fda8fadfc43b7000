/*
 * Defines data holders for model metric summaries and a service that turns a syndication feed into
 * notification records. ModelMetricSummary gives each new instance its own GUID string id and an
 * empty metric list. The other metric classes only carry values. NotificationService reads a feed
 * from a default URL or a caller-supplied location, keeps items that have a link, and returns
 * their title, first link and local publish time.
 */
using AdministratorConsole.Core.Models.DB;
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel.Syndication;
using System.Xml;

namespace AdministratorConsole.Core.Services
{
    public class ModelMetricSummary
    {
        public ModelMetricSummary()
        {
            Id = System.Guid.NewGuid().ToString();
            // Starting with an empty list lets callers add metrics without a null check.
            Metrics = new List<ModelMetricSummaryMetric>();
        }

        public string Id { get; set; }

        public string ModelPath { get; set; }
        public double? ModelSize { get; set; }
        public int ProjectId { get; set; }

        public List<ModelMetricSummaryMetric> Metrics { get; set; }
    }

    public class ModelMetricSummaryMetric
    {
        public string Name { get; set; }
        public double Value { get; set; }
        public DateTime Created { get; set; }
    }

    public class CompositeModelMetricSummary
    {
        public string Name { get; set; }
        public double Value { get; set; }
        public string FirmGuidance { get; set; }
    }

    public class ModelMetricSummaryPoint
    {
        public Project Project { get; set; }
        public string ModelPath { get; set; }
        public string XMetric { get; set; }
        public double XValue { get; set; }
        public string YMetric { get; set; }
        public double YValue { get; set; }
    }

    public class NotificationService
    {
        private static readonly string _updateRSSURL = "http://support.vendor.example/updates?format=rss";

        public IList<RSSNotification> GetRSSNotifications(string location = null)
        {
            var notifications = new List<RSSNotification>();

            XmlReader reader = null;
            // Only a null location falls back to the default feed URL.
            if (location == null)
            {
                reader = XmlReader.Create(_updateRSSURL);
            }
            else
            {
                reader = XmlReader.Create(location);
            }

            // SyndicationFeed.Load reads RSS 2.0 or Atom 1.0. The items are loaded before the
            // reader is closed on the next line.
            var feed = SyndicationFeed.Load(reader);
            reader.Close();
            foreach (var item in feed.Items)
            {
                // Only the first link of an item is used, and items without any link are skipped.
                var link = item.Links.FirstOrDefault();
                if (link != null)
                {
                    notifications.Add(new RSSNotification()
                    {
                        Subject = item.Title.Text,
                        Link = link.Uri.ToString(),
                        PublishDate = item.PublishDate.UtcDateTime.ToLocalTime()
                    });
                }
            }
            return notifications;
        }
    }
}
