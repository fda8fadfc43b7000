/*
 * Plain settings for one measurement; MeasurementFactory chooses the measurement kind by Type and
 * passes the other values to its constructor.
 */
using System;
using System.Xml.Serialization;


namespace LocalServerMonitor.Config
{
    public class MeasurementConfig
    {
        public string Name { get; set; }
        public string Type { get; set; }
        public string Category { get; set; }
        public string Value { get; set; }
        public int Interval { get; set; }
        public float Scale { get; set; }
        public string InstanceName { get; set; }

        public override string ToString()
        {
            // Scale and InstanceName are left out of this text.
            return string.Format("Name: {0} Type: {1} Category: {2} Value: {3} Interval: {4}", Name, Type, Category, Value, Interval);
        }
    }

}
