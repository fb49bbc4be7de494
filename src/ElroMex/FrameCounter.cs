/*
 * Counts frames, wrapping to zero after int.MaxValue; reading IncrementalCount advances the count
 * before returning it, and the throttled getters reduce a count modulo Throttle to pick a slot.
 */
namespace ElroMex
{
	public class FrameCounter
	{
		public int IncrementalCount
		{
			get
			{
				Increment();
				return Count;
			}
		}
		
		public int ThrottledIncrementalCount
		{
			get { return IncrementalCount % Throttle; }
		}

		public int Count { get; private set; }
		public int ThrottledCount
		{
			get { return Count % Throttle; }
		}
		
		public int Throttle { get; private set; }

		public FrameCounter(int throttle)
		{
			Throttle = throttle;
		}

		public void Increment()
		{
			if (Count >= int.MaxValue)
				Count = 0;
			else
				Count++;
		}
	}
}
