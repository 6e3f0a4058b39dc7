/*
 * Records samples of one property of a target object into fixed-size arrays of raw values,
 * logarithmic values and times. Start subscribes to the target's PropertyChanged; when the named
 * property changes while AutoUpdate and IsEnabled are set, InternalUpdate records a sample. With
 * AutoUpdate off, callers pull samples through Update(). Logarithmic selects which array Data,
 * MinValue and MaxValue expose, and Stop unsubscribes, resets End to -1 and clears the extremes.
 */
using TelviTia.min.Data;
using System.ComponentModel;

namespace TelneVia.Usb {
    public partial class SeriesBuffer<T> : BindableBase {

        protected readonly object bufferSemaphore = new object();

        public string Name { get; private set; }
        private T[] _dataRaw;
        private double[] _dataLog;
        public T[] Data {
            get {
                if (Logarithmic) return (T[])(object)_dataLog;
                else return _dataRaw;
            }
        }
        public double[] Time { get; private set; }
        /// <summary>
        /// -1 marks an empty buffer; IsFull becomes true once End reaches the array length, for
        /// example End 100 with size 100.
        /// </summary>
        public int End { get; set; } = -1;
        public bool IsRunning { get; private set; }
        public bool IsFull => Data.Length <= End;
        public bool Unsigned { get; set; }
        public string Format { get; set; }

        private bool logarithmic;
        public bool Logarithmic {
            get { return logarithmic; }
            set {
                if (value != logarithmic) {
                    logarithmic = value;
                    // Only Data is announced here, so bound views reread whichever array is now
                    // selected.
                    OnPropertyChanged("Data");
                }
            }
        }

        /// <summary>
        /// The infinities mean no sample yet, so the first recorded value can replace both the
        /// minimum and the maximum.
        /// </summary>
        private double minValueRaw = double.PositiveInfinity;
        private double maxValueRaw = double.NegativeInfinity;
        private double minValueLog = double.PositiveInfinity;
        private double maxValueLog = double.NegativeInfinity;

        public double MinValue {
            get {
                if (Logarithmic) return minValueLog;
                else return minValueRaw;
            }
        }
        public double MaxValue {
            get {
                if (Logarithmic) return maxValueLog;
                else return maxValueRaw;
            }
        }
        public bool IsEnabled { get; set; } = true;
        public bool AutoUpdate { get; set; } = true;
        public double Factor { get; set; } = 1.0;

        private INotifyPropertyChanged target;
        private string property;

        public SeriesBuffer(string name, INotifyPropertyChanged target, string property, uint size, bool autoupdate = true, bool unsigned = false, string format = null, double factor = 1.0, bool logarithmic = false) {
            this.Name = name;
            this._dataRaw = new T[size];
            this._dataLog = new double[size];
            this.Time = new double[size];
            this.target = target;
            this.property = property;
            AutoUpdate = autoupdate;
            Unsigned = unsigned;
            Format = format;
            Factor = factor;
            // The field starts false, so passing true raises a Data change already during
            // construction.
            Logarithmic = logarithmic;
            ResetTime();
        }

        public void ResetTime() {
            // PositiveInfinity marks time slots that hold no sample yet.
            for (int i = 0; i < Time.Length; i++) this.Time[i] = double.PositiveInfinity;
        }
        public void ResetMinMaxValues() {
            minValueRaw = double.PositiveInfinity;
            maxValueRaw = double.NegativeInfinity;
            minValueLog = double.PositiveInfinity;
            maxValueLog = double.NegativeInfinity;
            OnPropertyChanged("MinValue");
            OnPropertyChanged("MaxValue");
        }

        public void Start() {
            // The IsRunning check keeps repeated Start calls from subscribing the handler twice.
            if (!IsRunning) {
                target.PropertyChanged += Update;
                IsRunning = true;
            }
        }

        public void Pause() {
            if (IsRunning) {
                target.PropertyChanged -= Update;
                IsRunning = false;
            }
        }

        public void Stop() {
            Pause();
            End = -1;
            ResetMinMaxValues();
        }

        /// <summary>
        /// Manual pull: it records only when AutoUpdate is off and IsEnabled is on, returning
        /// InternalUpdate's result, and returns false otherwise.
        /// </summary>
        public bool Update() {
            bool couldUpdate = false;
            if (!AutoUpdate && IsEnabled) {
                couldUpdate = InternalUpdate();
            }
            return couldUpdate;
        }

        private void Update(object sender, PropertyChangedEventArgs e) {
            // The sender is not checked; only the property name decides, together with the two
            // flags.
            if (AutoUpdate && e.PropertyName == property && IsEnabled) {
                InternalUpdate();
            }
        }
    }
}
