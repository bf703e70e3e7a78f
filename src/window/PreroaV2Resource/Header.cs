/*
 * Shows a fixed three-step progress row. Next and Back move one index, which is clamped to the
 * range 0 to 2, and every move rebuilds all the labels so that only the current step is bold.
 */
using System.Windows;
using System.Windows.Controls;

namespace RealmMgmtManaged.window.PreroaV2Resource
{
    /// <summary>
    /// Header of the PreROA V3 screen: the steps of the sign-in, with the current one in bold
    /// </summary>
    public class Header : UserControl
    {
        private static readonly string[] steps = { "Select your role", "Enter email", "Sign in" };
        private readonly StackPanel stepsPanel = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Center };
        /// <summary>
        /// Always stays within 0 and steps.Length - 1.
        /// </summary>
        private int currentStep = 0;

        public Header()
        {
            Content = stepsPanel;
            ShowSteps();
        }

        public void MoveToNextScreen()
        {
            // At the last step (index 2), Next keeps the index at 2 but still redraws.
            if (currentStep < steps.Length - 1)
            {
                currentStep++;
            }
            ShowSteps();
        }

        public void MoveToBackScreen()
        {
            if (currentStep > 0)
            {
                currentStep--;
            }
            ShowSteps();
        }

        private void ShowSteps()
        {
            stepsPanel.Children.Clear();
            for (int step = 0; step < steps.Length; step++)
            {
                // Labels count from one, so index 1 shows "2. Enter email".
                stepsPanel.Children.Add(new TextBlock
                {
                    Text = (step + 1) + ". " + steps[step],
                    Margin = new Thickness(20, 0, 20, 0),
                    FontWeight = step == currentStep ? FontWeights.Bold : FontWeights.Normal
                });
            }
        }
    }
}
