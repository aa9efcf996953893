/*
 * Reacts to property-grid selection changes. When the selected item holds ServerAnalyticsSettings,
 * a new reset button is shown on the command panel. When the selection moves elsewhere, the panel
 * is cleared, but only if a button had been shown.
 */
using System;
using System.Windows.Forms;
using ВидеоКлиент.utils;
using ВидеоКлиент.Imp;

namespace ВидеоКлиент.Логика
{
    class AnalyticsResetCountersButtonsLogic
    {
        readonly ПанельКомманд панельКомманд;

        /// <summary>
        /// Non-null only while a reset button is on the panel. Unrelated selections therefore don't
        /// call Убрать repeatedly.
        /// </summary>
        Button resetButton;        

        public AnalyticsResetCountersButtonsLogic(ПанельКомманд панельКомманд)
        {
            this.панельКомманд = панельКомманд;
        }

        public void Process(SelectedGridItemChangedEventArgs e)
        {
            // A null NewSelection also yields null here and takes the removal branch.
            ServerAnalyticsSettings analyticsSettings = e.NewSelection?.Value as ServerAnalyticsSettings;
            if( analyticsSettings != null )
            {
                resetButton = new Button
                {
                    Text = "Сбросить счётчики",
                    ForeColor = System.Drawing.Color.Blue
                };
                // The delegate captures this selection's settings object, so the button resets the
                // object selected when it was created.
                resetButton.Click += new EventHandler(
                    delegate(object sender, EventArgs args) { analyticsSettings.ResetCounter(); });

                панельКомманд.Показать(resetButton);
            }
            else
                if( resetButton != null )
                {
                    resetButton = null;
                    панельКомманд.Убрать();
                }
        }
    }
}
