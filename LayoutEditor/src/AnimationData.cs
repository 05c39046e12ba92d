/*
 * Holds the settings of a linear animation and computes its value for the current step.
 */
namespace LayoutEditor
{
    public class AnimationData
    {
        public AnimationData()
        {
            FromValue = 0;
            ToValue = 0;
            Period = 0;
            Duration = 0;
            CallIndex = 0;
            PropertyToModify = -1;
        }

        public double FromValue
        {
            get;
            set;
        }

        public double ToValue
        {
            get;
            set;
        }

        public int Period
        {
            get;
            set;
        }

        public int Duration
        {
            get;
            set;
        }

        public double CallIndex
        {
            get;
            set;
        }

        public int PropertyToModify
        {
            get;
            set;
        }

        public double GetNextValue()
        {
            if (Duration > 0)
            {
                // Elapsed time is Period * CallIndex out of Duration. For example, from 0 to 100
                // with Period 10, CallIndex 3 and Duration 60 gives 0 + 100 * 30 / 60 = 50. The
                // result is not clamped, so a CallIndex past the end goes beyond ToValue, and a
                // Duration of zero or less returns -1.
                return FromValue + (ToValue - FromValue) * (Period * CallIndex) / Duration;
            }
            return -1;
        }
    }
}
