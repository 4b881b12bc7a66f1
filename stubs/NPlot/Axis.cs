// Stand-in for the outside NPlot plotting library, written from this program's calls; not the real library.
using System;
using System.Collections.Generic;
using System.Drawing;

namespace NPlot
{
    public class Axis
    {
        private double worldMin = double.NaN, worldMax = double.NaN;
        // Limits stay automatic (widened by each Add) until the caller sets them.
        internal bool AutoMin = true, AutoMax = true;

        public Axis() { }

        public Axis(double worldMin, double worldMax)
        {
            WorldMin = worldMin;
            WorldMax = worldMax;
        }

        protected Axis(Axis a)
        {
            Label = a.Label;
            worldMin = a.worldMin;
            worldMax = a.worldMax;
            AutoMin = a.AutoMin;
            AutoMax = a.AutoMax;
        }

        public string Label { get; set; }
        public double WorldMin { get { return worldMin; } set { worldMin = value; AutoMin = false; } }
        public double WorldMax { get { return worldMax; } set { worldMax = value; AutoMax = false; } }

        internal void Include(double lo, double hi)
        {
            if (AutoMin && !(worldMin <= lo)) worldMin = lo;
            if (AutoMax && !(worldMax >= hi)) worldMax = hi;
        }

        // Major ticks (with text) on "nice" 1/2/5 x 10^n steps; fine adds minor ticks at a fifth of the step.
        internal virtual List<KeyValuePair<double, string>> Ticks(double lo, double hi, bool fine)
        {
            var ticks = new List<KeyValuePair<double, string>>();
            // Ticks here always aim at about six major intervals on a 1/2/5 step. NPlot's
            // LinearAxis also takes caller settings such as LargeTickStep and NumberOfSmallTicks,
            // which this stub does not have.
            double raw = (hi - lo) / 6;
            if (!(raw > 0) || double.IsInfinity(raw)) return ticks;
            double mag = Math.Pow(10, Math.Floor(Math.Log10(raw)));
            double step = raw / mag < 1.5 ? mag : raw / mag < 3.5 ? 2 * mag : raw / mag < 7.5 ? 5 * mag : 10 * mag;
            if (fine) step /= 5;
            double first = Math.Ceiling(lo / step);
            for (int i = 0; i < 200; i++)
            {
                double v = (first + i) * step;
                if (v > hi) break;
                if (Math.Abs(v) < step * 1e-9) v = 0;
                ticks.Add(new KeyValuePair<double, string>(v, v.ToString("G")));
            }
            return ticks;
        }
    }

    public class LinearAxis : Axis
    {
        public bool TickTextNextToAxis { get; set; }
    }

    public class LabelAxis : Axis
    {
        private readonly List<KeyValuePair<double, string>> labels = new List<KeyValuePair<double, string>>();

        public LabelAxis(Axis a) : base(a) { }

        public void AddLabel(string text, double position)
        {
            labels.Add(new KeyValuePair<double, string>(position, text));
        }

        internal override List<KeyValuePair<double, string>> Ticks(double lo, double hi, bool fine)
        {
            var ticks = labels.FindAll(l => l.Key >= lo && l.Key <= hi);
            ticks.Sort((a, b) => a.Key.CompareTo(b.Key));
            return ticks;
        }
    }

    // An axis as last drawn: world range [Min, Max] over pixels P0 (at Min) to P1 (at Max).
    public class PhysicalAxis
    {
        internal readonly Axis Axis;
        internal readonly double Min, Max;
        internal readonly int P0, P1;
        internal readonly bool Vertical;

        internal PhysicalAxis(Axis axis, double min, double max, int p0, int p1, bool vertical)
        {
            Axis = axis; Min = min; Max = max; P0 = p0; P1 = p1; Vertical = vertical;
        }

        public double PhysicalToWorld(Point p, bool clip)
        {
            double t = ((Vertical ? p.Y : p.X) - P0) / (double)(P1 - P0);
            if (clip) t = Math.Max(0, Math.Min(1, t));
            return Min + t * (Max - Min);
        }

        internal float WorldToPhysical(double v)
        {
            double r = P0 + (v - Min) / (Max - Min) * (P1 - P0);
            return double.IsNaN(r) ? -1e5f : (float)Math.Max(-1e5, Math.Min(1e5, r));
        }
    }
}
