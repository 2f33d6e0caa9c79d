using System;

namespace common.Core
{
    //Represents a question object using the ERB question format
    public class DaltavioQuestion
    {

        public string QuestionId { get; set; }
        public string ProfileId { get; set; }
        public string Title { get; set; }
        
        /// <summary>
        /// Questions are notified at StartTime.
        /// </summary>
        public DateTime StartTime { get; set; } //Notify at time
        public Boolean ObtainedByOtherDevice; //True if the events have been produced by other devices
        public DateTime AnswerTime { get; set; }

        public string AnswerDevice = "default";
        public Boolean Popped;
        public Boolean Answered;
        public Boolean TransferredToBackend;

        public string UserResponse = "default"; //Holds yes, no, skip unanswered

        /// <summary>
        /// Defaults to MaxValue, meaning no end.
        /// </summary>
        public DateTime EndTime = DateTime.MaxValue;

        public DaltavioAnswer Answer { get; set; }












        // Wrappers to handle so called startTimes ending in :59. DEPRECATED
        public void SetStartTime(DateTime startTime) {

            if(startTime.Second == 59) {
                // A start ending in :59 is moved to the whole minute, e.g. 09:59:59 becomes
                // 10:00:00.
                startTime = startTime.AddSeconds(1);
            }

            StartTime = startTime;

        }



        // ################################ Print ###################################

        public void PrintQuestion()
        {
            Console.WriteLine("Printing Question, title: " + Title + ", starttime: " + StartTime + ", obtainedbyotherdevice: " + ObtainedByOtherDevice +
                              ", popped: " + Popped + ", answered: " + Answered + ", transferredtobackend: " + TransferredToBackend + ", user response: '" + UserResponse +
                              "', answer device: " + AnswerDevice + ", question id: " + QuestionId + ", answer time: " + AnswerTime + ", endtime: " + EndTime);
        }

    }





	public class DaltavioAnswer
	{
		public string Type { get; set; }

		/// <summary>
		/// Value is untyped; Type is kept alongside it.
		/// </summary>
		public object Value { get; set; }
	}




}
