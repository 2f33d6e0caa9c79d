/*
 * Builds DaltavioQuestion fixtures for tests: a fixed batch of ten, a batch of any size spaced one
 * minute apart, and single questions. Every fixture gets random uppercase-and-digit ids from
 * RandomString, which draws from one shared static Random, so ids change between calls and runs.
 * All start times are taken from DateTime.Now at the moment of the call.
 */
using common.Core;
using System;
using System.Collections.Generic;
using System.Linq;

namespace common.Test
{
    class TestQuestions
    {
        public static List<DaltavioQuestion> CreateTestQuestions()
        {
            List<DaltavioQuestion> questions = new List<DaltavioQuestion>();

            // The ten questions start 6, 11, 16 and so on up to 51 minutes from now, five minutes
            // apart. DateTime.Now is read separately for each one, so the gaps can differ by a few
            // ticks, and CreateTestQuestion sets each EndTime equal to its StartTime.
            DaltavioQuestion question1 = CreateTestQuestion("Hvordan har du det?", DateTime.Now.AddMinutes(6));
            DaltavioQuestion question2 = CreateTestQuestion("Hvordan har du det?", DateTime.Now.AddMinutes(11));
            DaltavioQuestion question3 = CreateTestQuestion("Hvordan har du det?", DateTime.Now.AddMinutes(16));
            DaltavioQuestion question4 = CreateTestQuestion("Hvordan har du det?", DateTime.Now.AddMinutes(21));
            DaltavioQuestion question5 = CreateTestQuestion("Hvordan har du det?", DateTime.Now.AddMinutes(26));
            DaltavioQuestion question6 = CreateTestQuestion("Hvordan har du det?", DateTime.Now.AddMinutes(31));
            DaltavioQuestion question7 = CreateTestQuestion("Hvordan har du det?", DateTime.Now.AddMinutes(36));
            DaltavioQuestion question8 = CreateTestQuestion("Hvordan har du det?", DateTime.Now.AddMinutes(41));
            DaltavioQuestion question9 = CreateTestQuestion("Hvordan har du det?", DateTime.Now.AddMinutes(46));
            DaltavioQuestion question10 = CreateTestQuestion("Hvordan har du det?", DateTime.Now.AddMinutes(51));

            questions.Add(question1);
            questions.Add(question2);
            questions.Add(question3);
            questions.Add(question4);
            questions.Add(question5);
            questions.Add(question6);
            questions.Add(question7);
            questions.Add(question8);
            questions.Add(question9);
            questions.Add(question10);

            return questions;
        }

        /// <summary>
        /// A single instance is shared by every RandomString call, so successive strings come from
        /// one sequence.
        /// </summary>
        private static Random random = new Random();

        public static List<DaltavioQuestion> CreateTestQuestions(int n)
        {
            List<DaltavioQuestion> questions = new List<DaltavioQuestion>();

            // The minute is added before the first question is built, so question k starts k
            // minutes and 15 seconds from now; for n = 3 that gives 1:15, 2:15 and 3:15. An n of
            // zero or less returns an empty list, and EndTime is left unset here.
            DateTime time = DateTime.Now.AddSeconds(15);
            for (int k = 1; k <= n; k++)
            {
                time = time.AddMinutes(1);
                // QuestionId is the index k, a space and 15 random characters, and the title also
                // starts with k, so the questions in a batch can be told apart.
                DaltavioQuestion q = new DaltavioQuestion
                {
                    QuestionId = k + " " + RandomString(15),
                    ProfileId = RandomString(5),
                    Title = k + " - Hvordan har du det? :)",
                    StartTime = time
                };


                questions.Add(q);
            }



            return questions;
        }

        public static DaltavioQuestion CreateTestQuestion()
        {
            return CreateTestQuestion("Hvordan gik det til Engelsk timen?", DateTime.Now);
        }

        public static DaltavioQuestion CreateTestQuestion(String title, DateTime startTime)
        {
            return new DaltavioQuestion
            {
                QuestionId = RandomString(15),
                ProfileId = RandomString(5),
                Title = title,
                StartTime = startTime,
                EndTime = startTime
            };
        }

        /// <summary>
        /// Repeat yields the 36-character alphabet length times, and Select picks one random
        /// character from each copy, so every position is chosen independently; a length of 0 gives
        /// an empty string.
        /// </summary>
        private static string RandomString(int length)
        {
            const string chars = "ABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789";
            return new string(Enumerable.Repeat(chars, length)
              .Select(s => s[random.Next(s.Length)]).ToArray());
        }
    }
}
