/*
 * Keeps the device's questions in a dictionary keyed by QuestionId and answers queries over them
 * by start time and by their answered, popped and transfer flags. Questions come in from stored
 * data through SetQuestions, from the web (new ids only) or from another device (merged into
 * existing entries and flagged as obtained by it). Most changes end in Persist, which saves the
 * whole set through the repository of the device passed on the first Instance call. AddQuestion
 * and SetQuestions do not persist. CleanRepository prunes questions by age and transfer state, and
 * on a watch device it also drops answered questions obtained from another device.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace common.Core
{
    class DaltavioQuestionManager
    {
        private CurrentDevice device;
        private static DaltavioQuestionManager instance;
        /// <summary>
        /// The map is keyed by QuestionId. Dictionary.Add throws ArgumentException on a repeated
        /// id, so AddQuestion and SetQuestions need unique ids.
        /// </summary>
        private Dictionary<string, DaltavioQuestion> questions = new Dictionary<string, DaltavioQuestion>();

        private DaltavioQuestionManager(CurrentDevice currentDevice)
        {
            this.device = currentDevice;
        }

        /// <summary>
        /// The manager is created once. The device from the first call is kept, and later arguments
        /// are ignored.
        /// </summary>
        public static DaltavioQuestionManager Instance(CurrentDevice currentDevice)
        {
            if (instance == null)
            {
                instance = new DaltavioQuestionManager(currentDevice);
            }
            return instance;
        }

        public void AddQuestion(DaltavioQuestion question)
        {
            if(questions == null)
            {
                questions = new Dictionary<string, DaltavioQuestion>();
            }
            questions.Add(question.QuestionId, question);
        }

        /// <summary>
        /// Replaces the whole set and does not call Persist. Startup loading from the repository
        /// goes through here, so loaded data is not written straight back.
        /// </summary>
        public void SetQuestions(List<DaltavioQuestion> newQuestions)
        {
            questions = new Dictionary<string, DaltavioQuestion>();
            foreach (DaltavioQuestion question in newQuestions)
            {
                questions.Add(question.QuestionId, question);
            }
            Console.WriteLine("DaltavioQuestionManager - New questions set. Printing all new questions");
        }

        public void ClearQuestions()
        {
            questions = new Dictionary<string, DaltavioQuestion>();
            Persist();
        }

        /// <summary>
        /// Returns null both when the map is missing and when the id is unknown, and logs only in
        /// the second case.
        /// </summary>
        public DaltavioQuestion GetQuestionById(string questionId)
        {
            if(questions == null)
            {
                return null;
            } else
            {
                if (questions.ContainsKey(questionId))
                {
                    return questions[questionId];
                } else
                {
                    Console.WriteLine("DaltavioQuestionManager - Failed to retrieve question with id " + questionId + " - no such question available. Returning null instead");
                    return null;
                }
            }
        }

        /// <summary>
        /// A linear scan finds the smallest StartTime at or after now, and ties keep the first one
        /// met in enumeration order. It returns null when nothing is upcoming. Unlike
        /// GetFutureQuestions, a question starting exactly now counts here.
        /// </summary>
        public DaltavioQuestion GetNextQuestion()
        {
            DaltavioQuestion nextQuestion = null;
            foreach (DaltavioQuestion question in questions.Values)
            {
                if (question.StartTime >= DateTime.Now)
                {
                    if (nextQuestion == null || question.StartTime < nextQuestion.StartTime)
                    {
                        nextQuestion = question;
                    }
                }
            }
            return nextQuestion;
        }

        /// <summary>
        /// Each pass takes the earliest remaining future question and removes it from the working
        /// list. For example, starts at 11:00, 9:00 and 10:00 with questionCount 2 give 9:00 then
        /// 10:00. A count of zero or less gives an empty list, and fewer futures than asked gives
        /// all of them.
        /// </summary>
        public List<DaltavioQuestion> GetNextQuestions(int questionCount)
        {
            List<DaltavioQuestion> next = new List<DaltavioQuestion>();
            List<DaltavioQuestion> futureQuestions = GetFutureQuestions();
            for (int i = 0; i < questionCount; i++)
            {
                if (futureQuestions.Count == 0)
                {
                    return next;
                }
                DaltavioQuestion earliestQuestion = null;
                foreach (DaltavioQuestion question in futureQuestions)
                {
                    if (earliestQuestion == null || question.StartTime < earliestQuestion.StartTime)
                    {
                        earliestQuestion = question;
                    }
                }
                next.Add(earliestQuestion);
                futureQuestions.Remove(earliestQuestion);
            }
            return next;
        }

        public List<DaltavioQuestion> GetAllQuestions()
        {
            List<DaltavioQuestion> allQuestions = new List<DaltavioQuestion>();
            foreach (DaltavioQuestion question in questions.Values)
            {
                allQuestions.Add(question);
            }
            return allQuestions;
        }

        /// <summary>
        /// Only questions starting strictly later than now are included, so one starting at this
        /// instant is left out.
        /// </summary>
        public List<DaltavioQuestion> GetFutureQuestions()
        {
            List<DaltavioQuestion> futureQuestions = new List<DaltavioQuestion>();
            if (questions == null || questions.Count == 0)
            {
                return futureQuestions;
            } else
            {
                foreach (DaltavioQuestion question in questions.Values)
                {
                    if (DateTime.Now < question.StartTime)
                    {
                        futureQuestions.Add(question);
                    }
                }
            }
            return futureQuestions;
        }

        /// <summary>
        /// Returns every question not flagged ObtainedByOtherDevice, whatever its time or answer
        /// state.
        /// </summary>
        public List<DaltavioQuestion> GetQuestionsMissedByOtherDevice()
        {
            List<DaltavioQuestion> missedQuestions = new List<DaltavioQuestion>();
            if (questions == null || questions.Count == 0)
            {
                return missedQuestions;
            }
            else
            {
                foreach (DaltavioQuestion question in questions.Values)
                {
                    if (!question.ObtainedByOtherDevice)
                    {
                        missedQuestions.Add(question);
                    }
                }
            }
            return missedQuestions;
        }

        /// <summary>
        /// Returns answered questions that are not yet marked TransferredToBackend.
        /// </summary>
        public List<DaltavioQuestion> GetQuestionsMissedByBackend()
        {
            List<DaltavioQuestion> missedQuestions = new List<DaltavioQuestion>();
            if (questions == null || questions.Count == 0)
            {
                return missedQuestions;
            }
            else
            {
                foreach (DaltavioQuestion question in questions.Values)
                {
                    if (!question.TransferredToBackend && question.Answered)
                    {
                        missedQuestions.Add(question);
                    }
                }
            }
            return missedQuestions;
        }

        /// <summary>
        /// The repository receives a list of the full current set, not only what changed.
        /// </summary>
        public void Persist()
        {
            List<DaltavioQuestion> persistQuestions = new List<DaltavioQuestion>();
            foreach (DaltavioQuestion question in questions.Values)
            {
                persistQuestions.Add(question);
            }
            device.Repository.SaveQuestions(persistQuestions);
        }

        /// <summary>
        /// Each received question is merged in turn, and the set is saved once at the end.
        /// </summary>
        public void ReceiveQuestionsFromOtherDevice(List<DaltavioQuestion> receivedQuestions)
        {
            foreach (DaltavioQuestion question in receivedQuestions)
            {
                ReceiveQuestionFromOtherDevice(question);
            }
            Persist();
        }

        public void DeleteAllFutureQuestions()
        {
            if (questions == null || questions.Count == 0)
            {
                return;
            }
            // Removing from a Dictionary while enumerating its Values throws
            // InvalidOperationException, so the removal loop walks a copied list.
            List<DaltavioQuestion> questionsCopy = new List<DaltavioQuestion>();
            foreach (DaltavioQuestion question in questions.Values)
            {
                questionsCopy.Add(question);
            }
            foreach (DaltavioQuestion question in questionsCopy)
            {
                if (DateTime.Now < question.StartTime)
                {
                    questions.Remove(question.QuestionId);
                }
            }
            Persist();
        }

        private void ReceiveQuestionFromOtherDevice(DaltavioQuestion question)
        {
            // The flag is set on the incoming object itself, whether that object is stored or only
            // has its values copied.
            question.ObtainedByOtherDevice = true;
            AddOrOverrideQuestion(question);
        }

        private void AddOrOverrideQuestion(DaltavioQuestion newQuestion)
        {
            if (questions == null)
            {
                questions = new Dictionary<string, DaltavioQuestion>();
                questions.Add(newQuestion.QuestionId, newQuestion);
                return;
            }
            // A matching entry keeps its own object and its Title, StartTime, EndTime and
            // TransferredToBackend. Only the answer and popped state are copied onto it, and it is
            // flagged as obtained by the other device. An unknown id is added as received.
            foreach (DaltavioQuestion question in questions.Values)
            {
                if (question.QuestionId.Equals(newQuestion.QuestionId))
                {
                    
                    question.Answered = newQuestion.Answered;
                    question.AnswerDevice = newQuestion.AnswerDevice;
                    question.AnswerTime = newQuestion.AnswerTime;
                    question.ObtainedByOtherDevice = true;
                    question.UserResponse = newQuestion.UserResponse;
                    question.Answer = newQuestion.Answer;
                    question.Popped = newQuestion.Popped;
                    return;
                }
            }
            questions.Add(newQuestion.QuestionId, newQuestion);
        }

        /// <summary>
        /// Web data only adds questions with new ids, so existing entries and their answers are
        /// left untouched. A null or empty list returns without Persist.
        /// </summary>
        public void ReceiveQuestionsFromWeb(List<DaltavioQuestion> receivedQuestions)
        {
            if (receivedQuestions == null || receivedQuestions.Count == 0)
            {
                return;
            }

            HashSet<string> ids = new HashSet<string>();
            foreach(DaltavioQuestion q in questions.Values)
            {
                ids.Add(q.QuestionId);
            }
            foreach (DaltavioQuestion q in receivedQuestions)
            {
                if (!ids.Contains(q.QuestionId))
                {
                    questions.Add(q.QuestionId, q);
                }
            }
            Persist();
        }

        public void CleanRepository()
        {
            if (questions == null || questions.Count == 0)
            {
                return;
            }

            List<DaltavioQuestion> keep = new List<DaltavioQuestion>();
            foreach(DaltavioQuestion question in questions.Values)
            {
                // On an Apple Watch, a question is dropped when it is answered and obtained by
                // another device, or when it is already sent to the backend. Other device types
                // drop only questions already sent to the backend.
                if (device.type.Equals(CurrentDevice.Type.AppleWatch))
                {
                    if ((question.Answered && question.ObtainedByOtherDevice) || question.TransferredToBackend)
                    {
                        continue;
                    }
                    // Both branches then drop an unanswered question more than one day past its
                    // start, and any question more than seven days past it. For example, a
                    // question started 2 days ago is dropped if unanswered and kept if answered
                    // but not transferred. One started 8 days ago is dropped either way.
                    if (question.StartTime.AddDays(1).CompareTo(DateTime.Now) < 0 && !question.Answered)
                    {
                        continue;
                    }
                    if (question.StartTime.AddDays(7).CompareTo(DateTime.Now) < 0)
                    {
                        continue;
                    }
                    keep.Add(question);
                } else
                {
                    if (question.TransferredToBackend)
                    {
                        continue;
                    }
                    if (question.StartTime.AddDays(1).CompareTo(DateTime.Now) < 0 && !question.Answered)
                    {
                        continue;
                    }
                    if (question.StartTime.AddDays(7).CompareTo(DateTime.Now) < 0)
                    {
                        continue;
                    }
                    keep.Add(question);
                }
            }
            
            // When nothing was removed, the map is not rebuilt and nothing is persisted.
            if (questions.Count == keep.Count)
            {
                return;
            }
            Console.WriteLine("DaltavioQuestionManager - Cleaned " + ((questions.Count)-(keep.Count)) + " questions. The manager now holds "+keep.Count+" questions");

            questions.Clear();
            foreach (DaltavioQuestion keeper in keep)
            {
                questions.Add(keeper.QuestionId, keeper);
            }
            
            Persist();
        }

        /// <summary>
        /// Returns the first question in enumeration order, not the earliest, that has started, is
        /// neither answered nor popped, and started less than secondsMaximumDelay seconds ago. With
        /// 600, a question started 5 minutes ago qualifies and one started 15 minutes ago does not.
        /// The question is not marked popped here.
        /// </summary>
        public DaltavioQuestion GetMissedQuestion(int secondsMaximumDelay)
        {
            if (questions == null || questions.Count == 0)
            {
                return null;
            }
            foreach (DaltavioQuestion question in questions.Values)
            {
                if (question.Answered || question.Popped || question.StartTime >= DateTime.Now)
                {
                    continue;
                }
                if (DateTime.Now < question.StartTime.AddSeconds(secondsMaximumDelay))
                {
                    Console.WriteLine("DaltavioQuestionManager - Returning the following missed popped question");
                    PrintQuestion(question, 0);
                    return question;
                }
            }
            return null;
        }

        /// <summary>
        /// Only the most recent question that has already started is checked. If it is answered or
        /// popped, the result is null even when older unanswered questions exist.
        /// </summary>
        public DaltavioQuestion GetLastMissedQuestion()
        {
            if (questions == null || questions.Count == 0)
            {
                return null;
            }
            DaltavioQuestion lastQuestion = null;
            foreach (DaltavioQuestion question in questions.Values)
            {
                if (question.StartTime >= DateTime.Now)
                {
                    continue;
                }
                if (lastQuestion == null || lastQuestion.StartTime < question.StartTime)
                {
                    lastQuestion = question;
                }
            }
            if (lastQuestion == null)
            {
                Console.WriteLine("DaltavioQuestionManager - No last question was detected");
                return null;
            }
            if (lastQuestion.Answered || lastQuestion.Popped)
            {
                Console.WriteLine("DaltavioQuestionManager - The last question was detected, but is already popped. The question is printed below");
                PrintQuestion(lastQuestion, 0);
                return null;
            }
            Console.WriteLine("DaltavioQuestionManager - Returning the following missed popped question");
            PrintQuestion(lastQuestion, 0);
            return lastQuestion;
        }

        public void PrintQuestionsOverview()
        {
            if (questions == null || questions.Count == 0)
            {
                Console.WriteLine("DaltavioQuestionManager - There are no scheduled questions");
                return;
            }
            Console.WriteLine("DaltavioQuestionManager - There are "+questions.Count+" scheduled questions");
        }

        public void PrintAllQuestions()
        {
            if (questions == null || questions.Count == 0)
            {
                Console.WriteLine("DaltavioQuestionManager - There are no scheduled questions");
                return;
            }
            Console.WriteLine("DaltavioQuestionManager - There are " + questions.Count + " scheduled questions");
            int i = 1;
            foreach (DaltavioQuestion question in questions.Values)
            {
                PrintQuestion(question, i);
                i++;
            }
        }

        /// <summary>
        /// Prints count/total, where total is the current set size. Single-question printouts pass
        /// count 0.
        /// </summary>
        public void PrintQuestion(DaltavioQuestion question, int count)
        {
            Console.WriteLine(
                    "(" + count + "/" + questions.Count + "), " +
                    "title: " + question.Title + ", " +
                    "starttime: " + question.StartTime + ", " +
                    "obtainedbyotherdevice: " + question.ObtainedByOtherDevice + ", " +
                    "popped: " + question.Popped + ", " +
                    "answered: " + question.Answered + ", " +
                    "transferredtobackend: " + question.TransferredToBackend + ", " +
                    "user response: " + "'" + question.UserResponse + "', " +
                    "answer device: " + question.AnswerDevice + ", " +
                    "question id: " + question.QuestionId + ", " +
                    "answer time: " + question.AnswerTime + ", " +
                    "endtime: " + question.EndTime
            );
        }
    }
}
