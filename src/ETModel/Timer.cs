/*
 * Value type holding a timer's id, time, completion source and callback.
 */
using System;
using System.Threading.Tasks;

namespace ETModel
{
    public struct Timer
    {
	    public long Id { get; set; }
        public long Time { get; set; }
        public TaskCompletionSource<bool> Tcs { get; set; }
		public Action CallBack { get; set; }
    }
}
