/*
 * Maps one row of dbo.FirmMetricGuidance, which holds thresholds for grading a metric value as OK,
 * Concern or Issue. The two GetStatus overloads grade only rows whose Type is assignresults, and
 * one of them first scales both bounds by a small- or large-model factor depending on where the
 * model size falls relative to lowEnd and highEnd. Config renders the same bounds as Green, Yellow
 * and Red bands for display. The row owns a set of FirmMetricGuidanceSummary children, whose back
 * references are set and cleared by attach and detach callbacks handed to the EntitySet.
 */
using System;
using System.ComponentModel;
using System.Data.Linq;
using System.Data.Linq.Mapping;
using System.Xml.Serialization;

namespace AdministratorConsole.Core.Models.DB
{
    [Table(Name = "dbo.FirmMetricGuidance")]
    public class FirmMetricGuidance : INotifyPropertyChanging, INotifyPropertyChanged
    {
        private int _Id;
        private string _Metric;
        private string _Type;
        private string _Severity;
        /// <summary>
        /// Highest value still graded OK; GetStatus needs it non-null for assignresults rows.
        /// </summary>
        private int? _OKUpper;
        /// <summary>
        /// Lowest value graded Issue; values strictly between the two bounds are Concern.
        /// </summary>
        private int? _IssueLower;
        /// <summary>
        /// Multiplier applied to both bounds when the model is smaller than lowEnd;
        /// LargeModelFactor does the same above highEnd.
        /// </summary>
        private double? _SmallModelFactor;
        private double? _LargeModelFactor;
        private int? _SequenceNo;
        private int? _PointScore;
        private string _SourceApplication;
        private EntitySet<FirmMetricGuidanceSummary> _FirmMetricGuidanceSummaries;

        /// <summary>
        /// Type is trimmed and lower-cased, so ' AssignResults ' counts; any other type returns an
        /// empty string without reading a bound. Sizes equal to lowEnd or highEnd are not scaled.
        /// Example: OKUpper 10, IssueLower 20, SmallModelFactor 0.5, size 40 and lowEnd 50 give
        /// bounds 5 and 10, so 4 is OK, 7 is Concern and 10 is Issue. A null bound, or a null
        /// factor on the branch taken, throws InvalidOperationException.
        /// </summary>
        public string GetStatus(double modelSizeMB, double lowEnd, double highEnd, double metricValue)
        {
            if (this.Type.Trim().ToLower() == "assignresults")
            {
                double upper = this.OKUpper.Value;
                double lower = this.IssueLower.Value;
                if (modelSizeMB < lowEnd)
                {
                    upper *= this.SmallModelFactor.Value;
                    lower *= this.SmallModelFactor.Value;
                }
                else if (modelSizeMB > highEnd)
                {
                    upper *= this.LargeModelFactor.Value;
                    lower *= this.LargeModelFactor.Value;
                }

                // OK is tested first, so when the scaled upper bound reaches or passes the lower
                // one, a value inside both ranges is graded OK.
                if (metricValue <= upper)
                    return "OK";
                if (metricValue >= lower)
                    return "Issue";
                return "Concern";
            }
            return string.Empty;
        }

        /// <summary>
        /// Same grading with unscaled bounds: with 10 and 20, 10 is OK, 15 is Concern and 20 is
        /// Issue; both bounds must be non-null.
        /// </summary>
        public string GetStatus(double metricValue)
        {
            if (this.Type.Trim().ToLower() == "assignresults")
            {
                if (metricValue <= OKUpper.Value)
                    return "OK";
                if (metricValue >= IssueLower.Value)
                    return "Issue";
                return "Concern";
            }
            return string.Empty;
        }

        /// <summary>
        /// Type is compared ignoring case but not trimmed here, and a null Type throws. Other types
        /// get band text, e.g. bounds 10 and 20 give Green: 0 to 10, Yellow: 10 to 20, Red: 20+; a
        /// null bound prints as empty text.
        /// </summary>
        public string Config
        {
            get
            {
                if (Type.Equals("reportonly", StringComparison.OrdinalIgnoreCase))
                    return "Report Only";
                return "Green: 0 to " + OKUpper.ToString() + ", Yellow: " + OKUpper.ToString() + " to " + IssueLower.ToString() + ", Red: " + IssueLower.ToString() + "+";
            }
        }

        public FirmMetricGuidance()
        {
            // The callbacks run as summaries enter or leave the set, pointing each summary's
            // FirmMetricGuidance at this row or clearing it, so both ends stay consistent.
            this._FirmMetricGuidanceSummaries = new EntitySet<FirmMetricGuidanceSummary>(new Action<FirmMetricGuidanceSummary>(this.attach_FirmMetricGuidanceSummaries), new Action<FirmMetricGuidanceSummary>(this.detach_FirmMetricGuidanceSummaries));
        }

        /// <summary>
        /// Identity key generated by the database and copied back into _Id after an insert; the
        /// summaries' FirmMetricGuidanceId refers to it.
        /// </summary>
        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Id", AutoSync=AutoSync.OnInsert, DbType="Int NOT NULL IDENTITY", IsPrimaryKey=true, IsDbGenerated=true)]
        public int Id
        {
            get
            {
                return this._Id;
            }
            set
            {
                if ((this._Id != value))
                {
                    // Events fire only when the value actually changes; each mapped setter here
                    // follows the same rule.
                    this.SendPropertyChanging();
                    this._Id = value;
                    this.SendPropertyChanged("Id");
                }
            }
        }

        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Metric", DbType="NVarChar(100) NOT NULL", CanBeNull=false)]
        public string Metric
        {
            get
            {
                return this._Metric;
            }
            set
            {
                if ((this._Metric != value))
                {
                    this.SendPropertyChanging();
                    this._Metric = value;
                    this.SendPropertyChanged("Metric");
                }
            }
        }

        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Type", DbType="NVarChar(50) NOT NULL", CanBeNull=false)]
        public string Type
        {
            get
            {
                return this._Type;
            }
            set
            {
                if ((this._Type != value))
                {
                    this.SendPropertyChanging();
                    this._Type = value;
                    this.SendPropertyChanged("Type");
                }
            }
        }

        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Severity", DbType="NVarChar(50)")]
        public string Severity
        {
            get
            {
                return this._Severity;
            }
            set
            {
                if ((this._Severity != value))
                {
                    this.SendPropertyChanging();
                    this._Severity = value;
                    this.SendPropertyChanged("Severity");
                }
            }
        }

        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_OKUpper", DbType="Int")]
        public int? OKUpper
        {
            get
            {
                return this._OKUpper;
            }
            set
            {
                if ((this._OKUpper != value))
                {
                    this.SendPropertyChanging();
                    this._OKUpper = value;
                    this.SendPropertyChanged("OKUpper");
                }
            }
        }

        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_IssueLower", DbType="Int")]
        public int? IssueLower
        {
            get
            {
                return this._IssueLower;
            }
            set
            {
                if ((this._IssueLower != value))
                {
                    this.SendPropertyChanging();
                    this._IssueLower = value;
                    this.SendPropertyChanged("IssueLower");
                }
            }
        }

        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_SmallModelFactor", DbType="Float")]
        public double? SmallModelFactor
        {
            get
            {
                return this._SmallModelFactor;
            }
            set
            {
                if ((this._SmallModelFactor != value))
                {
                    this.SendPropertyChanging();
                    this._SmallModelFactor = value;
                    this.SendPropertyChanged("SmallModelFactor");
                }
            }
        }

        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_LargeModelFactor", DbType="Float")]
        public double? LargeModelFactor
        {
            get
            {
                return this._LargeModelFactor;
            }
            set
            {
                if ((this._LargeModelFactor != value))
                {
                    this.SendPropertyChanging();
                    this._LargeModelFactor = value;
                    this.SendPropertyChanged("LargeModelFactor");
                }
            }
        }

        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_SequenceNo", DbType="Int")]
        public int? SequenceNo
        {
            get
            {
                return this._SequenceNo;
            }
            set
            {
                if ((this._SequenceNo != value))
                {
                    this.SendPropertyChanging();
                    this._SequenceNo = value;
                    this.SendPropertyChanged("SequenceNo");
                }
            }
        }

        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_PointScore", DbType="Int")]
        public int? PointScore
        {
            get
            {
                return this._PointScore;
            }
            set
            {
                if ((this._PointScore != value))
                {
                    this.SendPropertyChanging();
                    this._PointScore = value;
                    this.SendPropertyChanged("PointScore");
                }
            }
        }

        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_SourceApplication", DbType="NVarChar(250) NOT NULL", CanBeNull=false)]
        public string SourceApplication
        {
            get
            {
                return this._SourceApplication;
            }
            set
            {
                if ((this._SourceApplication != value))
                {
                    this.SendPropertyChanging();
                    this._SourceApplication = value;
                    this.SendPropertyChanged("SourceApplication");
                }
            }
        }
        
        /// <summary>
        /// Children whose FirmMetricGuidanceId equals this Id. The setter keeps the same EntitySet
        /// object and uses Assign to replace its contents, so the set with its attach and detach
        /// callbacks stays in place.
        /// </summary>
        [global::System.Data.Linq.Mapping.AssociationAttribute(Name="FirmMetricGuidance_FirmMetricGuidanceSummary", Storage="_FirmMetricGuidanceSummaries", ThisKey="Id", OtherKey="FirmMetricGuidanceId")]
        public EntitySet<FirmMetricGuidanceSummary> FirmMetricGuidanceSummaries
        {
            get
            {
                return this._FirmMetricGuidanceSummaries;
            }
            set
            {
                this._FirmMetricGuidanceSummaries.Assign(value);
            }
        }
        
        public event PropertyChangingEventHandler PropertyChanging;
        public event PropertyChangedEventHandler PropertyChanged;
        
        /// <summary>
        /// One shared empty-name args object serves every changing notification, including those
        /// from the attach and detach callbacks.
        /// </summary>
        protected virtual void SendPropertyChanging()
        {
            if ((this.PropertyChanging != null))
            {
                this.PropertyChanging(this, emptyChangingEventArgs);
            }
        }
        
        protected virtual void SendPropertyChanged(String propertyName)
        {
            if ((this.PropertyChanged != null))
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        
        /// <summary>
        /// Raises PropertyChanging on this row before linking, so the change is recorded here too,
        /// then points the child's back reference at this row.
        /// </summary>
        private void attach_FirmMetricGuidanceSummaries(FirmMetricGuidanceSummary entity)
        {
            this.SendPropertyChanging();
            entity.FirmMetricGuidance = this;
        }
        
        /// <summary>
        /// Raises PropertyChanging, then clears the child's back reference once it leaves the set.
        /// </summary>
        private void detach_FirmMetricGuidanceSummaries(FirmMetricGuidanceSummary entity)
        {
            this.SendPropertyChanging();
            entity.FirmMetricGuidance = null;
        }
        
        /// <summary>
        /// Static initializers run before any instance is created, so this is ready for
        /// SendPropertyChanging even though it is declared last.
        /// </summary>
        private static PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs(String.Empty);
    }
}
