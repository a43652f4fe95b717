/*
 * Defines a start and stop contract with an optional interval, plus a holder that receives timer
 * elapsed events.
 */
using System.Timers;

namespace Utilities.Helpers.InquiryHelper
{
	public interface IInquiryHelper
	{
		void Start();
		void Start(double interval);
		void Stop();
		bool IsStarted { get; }
	}

	public interface IInquiryHolder
	{
		void OnInquiryTimerElapsed(ElapsedEventArgs elapsedEventArgs);
	}
}
