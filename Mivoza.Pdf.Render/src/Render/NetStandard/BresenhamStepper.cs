namespace Mivoza.Pdf.Render.NetStandard
{
	/// <summary>
	/// Steps an integer from y1 to y2 in count equal steps without division per step: the whole
	/// part of (y2 - y1) / count is added every step and the remainder is carried as an error term
	/// (Bresenham). Value is the current value.
	/// </summary>
	internal class BresenhamStepper
	{
		private int count;
		private int left;
		private int remainder;
		private int error;
		private int value;

		internal BresenhamStepper(int y1, int y2, int count)
		{
			this.count = count <= 0 ? 1 : count;
			this.left = (y2 - y1) / this.count;
			this.remainder = (y2 - y1) % this.count;
			this.error = this.remainder;
			this.value = y1;
			if (this.error <= 0)
			{
				this.error += this.count;
				this.remainder += this.count;
				this.left--;
			}
			this.error -= this.count;
		}

		internal int Value
		{
			get { return value; }
		}

		/// <summary>
		/// Advances the stepper one step in place and returns it.
		/// </summary>
		internal static BresenhamStepper Next(BresenhamStepper stepper)
		{
			stepper.error += stepper.remainder;
			stepper.value += stepper.left;
			if (stepper.error > 0)
			{
				stepper.error -= stepper.count;
				stepper.value++;
			}
			return stepper;
		}
	}
}
