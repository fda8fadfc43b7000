/*
 * Samples a Windows performance counter and multiplies each reading by a scale. The constructor
 * sets the instance name and takes one throwaway sample before any GetValue call, so rate-based
 * counters have a baseline to compare against.
 */
using LocalServerMonitor.Config;
using system = System;
using perfCounter = System.Diagnostics.PerformanceCounter;

namespace LocalServerMonitor.Measurements
{
    class PerformanceCounterMeasurement : IMeasurable
    {
        perfCounter _counter;
        string _name;
        int _interval;
        string _target;
        float _scale = 1.0f;
        internal PerformanceCounterMeasurement(
            string name,
            string target,
            string category,
            string counterName, string instanceName,
            float scale, int interval)
        {
            _name = name;
            _target = target;
            // This constructor takes no machine name, so it reads the local computer; _target is
            // only reported through TargetServer.
            _counter = new perfCounter(category, counterName);
            // A zero or negative scale keeps the default of 1.0.
            if (scale > 0)
                _scale = scale;
            if (!system.String.IsNullOrEmpty(instanceName))
                _counter.InstanceName = instanceName;
            // in case the value requires 2 calls
            _counter.NextValue();
            _interval = interval;
        }
       
        public string Name 
        {
            get {
                return _name;
            }
            set 
            {
                _name = value; 
            }
        }
        
        public string TargetServer
        {
            get 
            {
                return _target;    
            }
            
        }
        public float GetValue()
        {
            // For rate counters, each call measures the change since the previous NextValue, which
            // includes the one taken in the constructor.
            return _counter.NextValue() * _scale;
        }

        public int Interval
        {
            get { return _interval; }
        }
    }
}
