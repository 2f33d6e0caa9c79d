/*
 * Shows one question on the phone and records the user's answer from one of four buttons.
 * ShowPotentialQuestion is the static entry point. It uses the instance stored by the constructor
 * and leaves questions to the watch when the watch app is installed. Otherwise it fetches the last
 * missed question and passes it to InitiateQuestion, which sets the title, remembers the question
 * and asks the AppPage to show the view. A button tap then writes the answer into that question,
 * hides the view and starts an application sync.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using common.Core;
using galsarex.Core;

namespace galsarex.UI.Question
{
    public partial class QuestionView : ContentView
    {
        private AppPage appPage;

        /// <summary>
        /// Set by the constructor, so it refers to the most recently built view. It stays null
        /// until a view is built, which ShowPotentialQuestion checks for.
        /// </summary>
        public static QuestionView Instance;

        /// <summary>
        /// The question whose answer the buttons record, set only by InitiateQuestion.
        /// </summary>
        private DaltavioQuestion currentQuestion;

        public QuestionView(AppPage appPage)
        {
            Instance = this;

            this.appPage = appPage;

            InitializeComponent();
        }

        internal void InitiateQuestion(DaltavioQuestion question)
        {
            if(question == null)
            {
                Console.WriteLine("QuestionView - >> ERROR << - InitiateQuestion called, but question is null");
                return;
            }

            Console.WriteLine("QuestionView - Initiating question with title " + question.Title + " scheduled at " + question.StartTime);

            LabelQuestionTitle.Text = question.Title;

            currentQuestion = question;

            appPage.ShowQuestionView();
        }

        void OnQuestionStateOneClicked(Object sender, EventArgs args)
        {
            Console.WriteLine("QuestionView - Button one clicked");
            SetUserResponse("1");
        }

        void OnQuestionStateTwoClicked(Object sender, EventArgs args)
        {
            Console.WriteLine("QuestionView - Button two clicked");
            SetUserResponse("2");
        }

        void OnQuestionStateThreeClicked(Object sender, EventArgs args)
        {
            Console.WriteLine("QuestionView - Button three clicked");
            SetUserResponse("3");
        }

        void OnQuestionStateFourClicked(Object sender, EventArgs args)
        {
            Console.WriteLine("QuestionView - Button four clicked");
            SetUserResponse("4");
        }

        /// <summary>
        /// Fills every answer field on the remembered question before hiding the view and syncing.
        /// For example, button three stores "3" in both UserResponse and Answer.Value, sets
        /// AnswerTime to local now and fixes AnswerDevice to "iPhone". Without a current question
        /// it only hides the view.
        /// </summary>
        private void SetUserResponse(String response)
        {
            if (currentQuestion == null)
            {
                Console.WriteLine("QuestionView - >> ERROR << - User response detected, but currentQuestion is null");
                appPage.HideQuestionView();
                return;
            }

            currentQuestion.UserResponse = response;
            currentQuestion.Answered = true;
            currentQuestion.AnswerTime = System.DateTime.Now;
            currentQuestion.AnswerDevice = "iPhone";
            currentQuestion.ObtainedByOtherDevice = true;
            currentQuestion.Answer = new DaltavioAnswer()
            {
                Value = response,
                Type = "Regular question"
            };

            appPage.HideQuestionView();

            SyncManager.OnApplicationSync();
        }

        public static void ShowPotentialQuestion()
        {
            if (Instance == null)
            {
                Console.WriteLine("QuestionsView - UpdateQuestions called, but QuestionView.Instance is null. UpdateQuestion is skipped");
                return;
            }

            if (Phone.Instance.WatchSyncManager.GetConnectionStatus().WatchAppInstalled)
            {
                // The watch handles showing questions
                return;
            }

            Console.WriteLine("QuestionView - UpdateQuestions");
            DaltavioQuestion missedQuestion = Phone.Instance.DaltavioQuestionManager.GetLastMissedQuestion();

            // When there is no missed question, nothing is shown.
            if (missedQuestion != null)
            {
                Instance.InitiateQuestion(missedQuestion);
            }
        }
    }
}
