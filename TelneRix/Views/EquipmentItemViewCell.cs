/*
 * List cell whose whole content is a new EquipmentItemView.
 */
using Xamarin.Forms;

namespace TelneRix.Views
{
    public class EquipmentItemViewCell : ViewCell
    {
        public EquipmentItemViewCell()
        {
            View = new EquipmentItemView();
        }
    }
}
