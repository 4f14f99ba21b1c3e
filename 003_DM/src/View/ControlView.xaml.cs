/*
 * Makes three switches act as a radio group: turning one on turns the others off, and turning the
 * active one off is reverted.
 */
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;

namespace DM.View
{
    public partial class ControlView : StackLayout
    {
        private List<Switch> _switches;
        private bool _autoToggle = false;
        //--------------------------------------------------------------
        public ControlView()
        {
            InitializeComponent();

            _switches = new List<Switch>()
            {
                mySwitch
                , onControlSwitch
                , subordinateTasksSwitch
            };
        }
        //--------------------------------------------------------------
        private void onToggled(object sender, ToggledEventArgs e)
        {
            if (_autoToggle)
            { return; }

            Switch currentSwitch = (Switch)sender;

            if (!e.Value)
            {
                // Setting it back to true raises Toggled again, which then takes the path below
                // and clears the other switches.
                currentSwitch.IsToggled = true;
                return;
            }

            // Without this flag, each switch set false below would re-enter this handler and flip
            // itself back on.
            _autoToggle = true;

            foreach (var item in _switches.Where((sw) => sw.Id != currentSwitch.Id))
            {
                item.IsToggled = false;
            }

            _autoToggle = false;
        }
    }
}
