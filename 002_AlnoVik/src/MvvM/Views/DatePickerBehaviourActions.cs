using AlnoVik.MvvM.Models;
using Xamarin.Forms;

namespace AlnoVik.MvvM.Views
{
    /// <summary>
    /// Runs on a milestone card's DateSelected: the picked date becomes the milestone's actual
    /// date, which Save All then sends or stores.
    /// </summary>
    public class DatePickerBehaviourActions : TriggerAction<DatePicker>
    {
        protected override void Invoke(DatePicker sender)
        {
            var milestone = sender.BindingContext as MilestoneModel;
            if (milestone != null)
                milestone.Actual_Date_DT = sender.Date;
        }
    }
}
