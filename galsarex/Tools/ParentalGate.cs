/*
 * Guards an action behind a small addition question shown in an action sheet. LaunchParentalGate
 * gets the question from CreateParentalQuestion, whose choices come from CreateAnswers, and
 * resolves to true only when the correct sum is picked. On Android it skips the question and
 * resolves to true at once.
 */
using System.Threading.Tasks;
using AppResource = galsarex.translation.AppResource;
using Xamarin.Forms;
using galsarex.Storage;
using System;

namespace galsarex.Tools
{
    public static class ParentalGate
    {
        /// <summary>
        /// Number of choices offered; CreateAnswers fills exactly this many slots.
        /// </summary>
        static int AnswerCount = 5;

        class ParentalQuestion
        {
            public string Question;
            public string CorrectAnswer;
            public string[] Answers;
        }

        public static async Task<bool> LaunchParentalGate(Page page)
        {
            if (Phone.Instance.IsAndroid()) { return true; }

            string labelHeader = AppResource.Phone_ParentalHeader;

            // Each "KEY" marker in the header resource becomes a line break.
            labelHeader = labelHeader.Replace("KEY", "\n");

            ParentalQuestion parental = CreateParentalQuestion();

            labelHeader = labelHeader + "\n\n" + parental.Question;

            // DisplayActionSheet returns the text of the tapped button; only a text equal to the
            // correct sum yields true below.
            string answer = await page.DisplayActionSheet(labelHeader, AppResource.General_Cancel, null, parental.Answers);

            if (answer == parental.CorrectAnswer) {
                return true;
            }

            return false;
        }

        static ParentalQuestion CreateParentalQuestion()
        {
            ParentalQuestion question = new ParentalQuestion();

            Random r = new Random();
            // The upper bound of Random.Next is exclusive, so each addend is 5 to 8 and the sum is
            // 10 to 16.
            int firstNumber = r.Next(5, 9);
            int secondNumber = r.Next(5, 9);

            int summedNumber = firstNumber + secondNumber;

            question.Question = firstNumber.ToString() + " + " + secondNumber.ToString() + " =";
            question.CorrectAnswer = summedNumber.ToString();

            question.Answers = CreateAnswers(summedNumber);

            return question;
        }

        static string[] CreateAnswers(int correctAnswer)
        {
            Random r = new Random();
            // The position of the correct answer is random: lowerAnswerCount (0 to 4) smaller
            // values come before it, and the rest come after it.
            int lowerAnswerCount = r.Next(0, AnswerCount);
            int remainingAnswerCount = AnswerCount - lowerAnswerCount;

            Console.WriteLine("Lower answer count " + lowerAnswerCount);
            Console.WriteLine("Higher answer count " + remainingAnswerCount);

            string[] answers = new string[AnswerCount];
            
            int lastLowerNumber = correctAnswer;
            int lastHigherNumber = correctAnswer;

            // Filled from right to left so that values fall in steps of 1 or 2; for sum 13 with
            // lowerAnswerCount 2, slots 1 and 0 might get 12 and 10.
            for (int totalIndex = lowerAnswerCount - 1; totalIndex >= 0; totalIndex--)
            {
                int numberReducer = r.Next(1, 3);
                lastLowerNumber = lastLowerNumber - numberReducer;

                Console.WriteLine("Lower index " + totalIndex);

                answers[totalIndex] = lastLowerNumber.ToString();
            }

            Console.WriteLine("ansers size is " + answers.Length);
            answers[lowerAnswerCount] = correctAnswer.ToString();
            Console.WriteLine("ansers size is " + answers.Length);

            // Fills the remaining slots upward in steps of 1 or 2, e.g. 14 then 16, giving an
            // ascending list without duplicates such as 10, 12, 13, 14, 16.
            for (int totalIndex = lowerAnswerCount+1; totalIndex < (lowerAnswerCount+remainingAnswerCount); totalIndex++) { 
                int numberIncreaser = r.Next(1, 3);

                Console.WriteLine("Higher index " + totalIndex);

                lastHigherNumber = lastHigherNumber + numberIncreaser;

                answers[totalIndex] = lastHigherNumber.ToString();
            }

            return answers;
        }
    }
}
