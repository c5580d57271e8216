/*
 * Passes the page's scale to the LearnViewModel once the binding context arrives, then sizes the
 * grid's first row to the measured height of stack when that fits beside the other measured rows,
 * and otherwise gives the first row star sizing. When the view model reports a fingerboard change,
 * the first row goes back to star sizing and stack is laid out again.
 */
using System;
using ralnoVel.Core;
using ralnoVel.Core.Views;
using ScaleTrainer.Database;
using ScaleTrainer.ViewModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ScaleTrainer.View
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class LearnPage : BasePage
	{
		SyllabusScale _ss;
		/// <summary>
		/// Blocks re-entry, since setting row heights can raise SizeChanged again while the handler
		/// is running.
		/// </summary>
		bool _internal;

		public LearnPage(SyllabusScale ss)
		{
			_ss = ss;
			InitializeComponent();
		}

		protected override void OnBindingContextChanged ()
		{
			base.OnBindingContextChanged();

			var vm = BindingContext as LearnViewModel;

			if(vm != null && _ss != null)
			{
				vm?.SetScale(_ss, false);
			}

			// Removing before adding keeps each handler attached once, even when the binding
			// context changes repeatedly.
			stack.SizeChanged -= Row0OnSizeChanged;
			stack.SizeChanged += Row0OnSizeChanged;

			if(vm != null)
			{
				vm.FingerboardChanged -= FingerboardChanged;
				vm.FingerboardChanged += FingerboardChanged;
			}
		}

		void Row0OnSizeChanged (object sender, EventArgs eventArgs)
		{
			if(_internal)
				return;

			if(row0.Height > 0)
			{
				var total = container.Height;

				var tabSize = stack.Measure(BaseApp.ScreenWidth, double.MaxValue);
				var adSize = row1.Measure(BaseApp.ScreenWidth, double.MaxValue);
				var scaleNameRow = row2.Measure(BaseApp.ScreenWidth, double.MaxValue);
				var scaleSelectRow = row3.Measure(BaseApp.ScreenWidth, double.MaxValue);

				// Example: container 600 high and the other rows 50+40+60=150 give max 450, so a
				// stack asking for 300 gets a fixed 300 and the second grid row takes the rest.
				var subtotal = scaleSelectRow.Request.Height + scaleNameRow.Request.Height + adSize.Request.Height;
				var max = total - subtotal;
				var tab = tabSize.Request.Height;

				_internal = true;

				if(tab < max)
				{
					grid.RowDefinitions[0].Height = new GridLength(tab);
					grid.RowDefinitions[1].Height = new GridLength(1, GridUnitType.Star);
				}
				else
				{
					grid.RowDefinitions[0].Height = new GridLength(1, GridUnitType.Star);
					grid.RowDefinitions[1].Height = new GridLength(1, GridUnitType.Auto);
				}

				_internal = false;
			}
		}

		void FingerboardChanged (object sender, EventArgs eventArgs)
		{
			// Only a fixed height is reset; the forced layout can raise SizeChanged and rerun the
			// sizing.
			if(grid.RowDefinitions[0].Height.IsAbsolute)
			{
				grid.RowDefinitions[0].Height = new GridLength(1, GridUnitType.Star);
			}

			stack.ForceLayout();
		}
	}
}
