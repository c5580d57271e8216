/*
 * References types and members of the app and its libraries from ordinary C#, so the Xamarin
 * linker, which trims members it finds no reference to, keeps them; members used only through
 * XAML, bindings or reflection otherwise have no such reference. Each Include overload handles one
 * type or group of types: it constructs it, reads and writes properties, or calls a method, and
 * discards the results.
 */
using System.Collections.Generic;
using System.Linq;
using Android.Support.V4.App;
using Android.Support.V4.View;
using Android.Support.V7.Widget;
using ScaleTrainer.Config;
using Xamarin.Forms.Platform.Android;


// ReSharper disable ALL

namespace ScaleTrainer.Droid
{
    public class LinkerPleaseInclude
    {
        public void Include(IEnumerable<int> eg)
        {
           // Keeps Enumerable.First for int sequences; on an empty sequence First throws
           // InvalidOperationException rather than returning a default.
           eg.First();
        }

        public void Include(Database.SyllabusScale s)
        {
            // Reassigning the parameter to a new instance references the parameterless constructor
            // and ignores the argument passed in; each ++ touches both the getter and the setter.
            s = new Database.SyllabusScale();
            s.SyllabusId++;
            s.Id++;
        }

        public void Include(ralnoVel.Core.Model.Music.MusicScale s)
        {
            s = new ralnoVel.Core.Model.Music.MusicScale();
            s.StartOctave++;
        }

        public void Include(Database.Syllabus s)
        {
            s = new Database.Syllabus();
            s.Id++;
        }

        public void Include(Receivers.NotificationReceiver a)
        {
            a = new Receivers.NotificationReceiver();
            // Called with a null context and intent only so that OnReceive is referenced.
            a.OnReceive(null, null);
        }

        public void Include(ralnoVel.Core.Services.GdprService e)
        {
            e = new ralnoVel.Core.Services.GdprService();
            e.OnConsent();
        }

        public void Include(ralnoVel.Core.Control.PrivacyPopup e)
        {
            e = new ralnoVel.Core.Control.PrivacyPopup();
            e.AnchorX = 1;
            e.IsVisible = false;
        }

        public void Include(ralnoVel.Core.Model.PrivacySettings ps)
        {
            ps = new ralnoVel.Core.Model.PrivacySettings();
            ps.Id = 0;
            // Traced through: Id goes from 0 to 1 and AcceptDateTime from -1 to 0, and the text
            // gains ToString's result, so every getter, setter and ToString are referenced.
            ps.AcceptDateTime = -1;
            ps.AcceptedText = "This is a test";
            ps.AdStyle = ralnoVel.Core.Model.AdStyle.Both;

            ps.Id++;
            ps.AcceptDateTime++;
            ps.AcceptedText += ps.ToString();
        }

        public void Include(Services.HockeyAppConfig a)
        {
            a = new Services.HockeyAppConfig();
            // Id is called as a method here and its result is discarded.
            a.Id();
        }

        public void Include(ScaleTrainer.Services.DatabaseService a)
        {
            a = new ScaleTrainer.Services.DatabaseService();
            a.AddNewScale(0, null);
        }

        public void Include(ScaleTrainer.Services.Features f)
        {
            f = new ScaleTrainer.Services.Features();
            // The ?? reads the getter and writes the setter in one statement; a null SKU becomes
            // an empty string.
            f.InAppAdsSku = f.InAppAdsSku ?? "";
        }

        public void Include(List<int> arr)
        {
            // A separate overload from the First call above: FirstOrDefault with a predicate,
            // which returns 0 on an empty list instead of throwing.
            arr.FirstOrDefault(t => t == 0);
        }

        public void Include(ralnoVel.Core.Interfaces.IHockeyAppConfig x)
        {
            // Calling Id through the interface references the interface member, apart from the
            // HockeyAppConfig class method above.
            x.Id();
        }

        public void Include(ralnoVel.Core.Model.CoreSettings ss)
        {
            // This overload, like the ones for the interface, BasePage, CurrentUser,
            // MasterPageItem and BaseViewModel, uses the argument as passed without constructing
            // one, so it needs a non-null instance to run.
            ss.Id++;
            ss.IsFirstStart = !ss.IsFirstStart;
            ss.ShownIntro = !ss.ShownIntro;
        }

        public void Include(ralnoVel.Core.Views.BasePage bp)
        {
            bp.CustomBackButtonCommand = null;
        }

        public void Include(ralnoVel.Core.Converter.NotNullConverter nnc)
        {
            nnc = new ralnoVel.Core.Converter.NotNullConverter();
            // Each converter overload follows this pattern: construct it, then call Convert with
            // an empty string value, an int target type and null parameter and culture, which
            // references the constructor and Convert.
            nnc.Convert("", typeof(int), null, null);
        }

        public void Include(Converters.IsCurrentUserConverter converter)
        {
            converter = new Converters.IsCurrentUserConverter();
            converter.Convert("", typeof(int), null, null);
        }

        public void Include(Converters.IsUsersActiveSyllabusConverter converter)
        {
            converter = new Converters.IsUsersActiveSyllabusConverter();
            converter.Convert("", typeof(int), null, null);
        }

        public void Include(ralnoVel.Core.Converter.IsNullOrEmpty converter)
        {
            converter = new ralnoVel.Core.Converter.IsNullOrEmpty();
            converter.Convert("", typeof(int), null, null);
        }

        public void Include(ralnoVel.Core.Converter.NotNullOrEmpty converter)
        {
            converter = new ralnoVel.Core.Converter.NotNullOrEmpty();
            converter.Convert("", typeof(int), null, null);
        }

        public void Include(ralnoVel.Core.Converter.NotConverter converter)
        {
            converter = new ralnoVel.Core.Converter.NotConverter();
            converter.Convert("", typeof(int), null, null);
        }

        public void Include(ralnoVel.Core.Converter.AndNotConverter converter)
        {
            converter = new ralnoVel.Core.Converter.AndNotConverter();
            converter.Convert("", typeof(int), null, null);
        }

        public void Include(ralnoVel.Core.Converter.OrNotConverter converter)
        {
            converter = new ralnoVel.Core.Converter.OrNotConverter();
            converter.Convert("", typeof(int), null, null);
        }

        public void Include(ralnoVel.Core.Converter.AndConverter a, ralnoVel.Core.Converter.OrConverter b,
            Converters.EnabledToOpacityConverter c, Converters.ScaleTextColorConverter d, Converters.IsCurrentInstrumentConverter e)
        {
            // Five converters are handled together here with the same construct-then-Convert
            // pattern.
            a = new ralnoVel.Core.Converter.AndConverter();
            b = new ralnoVel.Core.Converter.OrConverter();
            c = new Converters.EnabledToOpacityConverter();
            d = new Converters.ScaleTextColorConverter();
            e = new Converters.IsCurrentInstrumentConverter();

            a.Convert("", typeof(int), null, null);
            b.Convert("", typeof(int), null, null);
            c.Convert("", typeof(int), null, null);
            d.Convert("", typeof(int), null, null);
            e.Convert("", typeof(int), null, null);
        }

        public void Include(Database.CurrentUser cu)
        {
            cu.Id++;
            cu.CurrentUserId++;
        }

        public void Include(ralnoVel.Core.Control.PopupView pv)
        {
            pv = new ralnoVel.Core.Control.PopupView();
            pv.Btn1Label = "Test";
        }

        public void Include(ralnoVel.Core.Control.PopupPicker pp)
        {
            pp = new ralnoVel.Core.Control.PopupPicker();
            // Toggling IsVisible reads and writes it; the multi-picker, progress view and spinner
            // below repeat this.
            pp.IsVisible = !pp.IsVisible;
        }

        public void Include(ralnoVel.Core.Control.PopupMultiPicker.PopupMultiPicker pp)
        {
            pp = new ralnoVel.Core.Control.PopupMultiPicker.PopupMultiPicker();
            pp.IsVisible = !pp.IsVisible;
        }

        public void Include(ralnoVel.Core.Control.PopupProgressView ppv)
        {
            ppv = new ralnoVel.Core.Control.PopupProgressView();
            ppv.IsVisible = !ppv.IsVisible;
        }

        public void Include(ralnoVel.Core.Control.PopupSpinner ps)
        {
            ps = new ralnoVel.Core.Control.PopupSpinner();
            ps.IsVisible = !ps.IsVisible;
        }

        public void Include(ralnoVel.Core.Control.AdControlView acv)
        {
            acv = new ralnoVel.Core.Control.AdControlView();
            acv.AdUnitId = acv.AdUnitId ?? "";
        }

        public void Include(ralnoVel.Core.Model.MasterPageItem i)
        {
            // Prefixing a space reads and writes each string property; the empty lambda gives
            // OnSelectionAction a parameterless delegate.
            i.Title = " " + i.Title;
            i.IconSource = " " + i.IconSource;
            i.OnSelectionAction = () => { return; };
            i.SubTitle = " " + i.SubTitle;
        }

        public Xamarin.Forms.Command Include(ralnoVel.Core.ViewModels.BaseViewModel vm, List<int> data)
        {
            // Each line reads and writes one view-model property: strings are prefixed, booleans
            // negated and numbers incremented. The three command properties are only read, and
            // PopupBtn3Command is returned as the result.
            vm.PopupTitle += " ";
            vm.PopupMessage = "!" + vm.PopupMessage;
            vm.PopupBtn1Label = "!" + vm.PopupBtn1Label;
            var a = vm.PopupBtn1Command;
            vm.PopupBtn2Label = "!" + vm.PopupBtn2Label;
            var b = vm.PopupBtn2Command;
            var c = vm.PopupBtn3Command;
            vm.PopupShowEdit = !vm.PopupShowEdit;
            vm.IsPopupVisible = !vm.IsPopupVisible;
            vm.PopupPickerTitle = "!" + vm.PopupPickerTitle;
            vm.PopupPickerSelectedItem = 1 + vm.PopupPickerSelectedItem;
            vm.IsPopupPickerVisible = !vm.IsPopupPickerVisible;
            vm.PopupMultiPickerTitle = "!" + vm.PopupMultiPickerTitle;
            vm.PopupMultiPickerMessage = "!" + vm.PopupMultiPickerMessage;
            vm.PopupMultiBtn1Label = "!" + vm.PopupMultiBtn1Label;
            vm.PopupMultiBtn2Label = "!" + vm.PopupMultiBtn2Label;
            vm.IsPopupMultiPickerVisible = !vm.IsPopupMultiPickerVisible;
            vm.ProgressPopupTitle = "!" + vm.ProgressPopupTitle;
            vm.ProgressPopupMessage = "!" + vm.ProgressPopupMessage;
            vm.ProgressBtn1Label = "!" + vm.ProgressBtn1Label;
            vm.ProgressValue += 1;
            vm.IsProgressPopupVisible = !vm.IsProgressPopupVisible;
            vm.BusyMessage = "!" + vm.BusyMessage;
            vm.IsBusy = !vm.IsBusy;
            // Sets one property from another, referencing DesignMode's setter and
            // IsSmallLandscape's getter.
            vm.DesignMode = vm.IsSmallLandscape;
            vm.IsLandscape = !vm.IsLandscape;
            vm.IsPortrait = !vm.IsPortrait;
            vm.ShowAds = !vm.ShowAds;
            // Each action is assigned a lambda that invokes the other, referencing the getter,
            // setter and invocation of both; the picker selection (taking an int) and cancel
            // callbacks below repeat this.
            vm.PopupMultiBtn1Action = () => { vm.PopupMultiBtn2Action(); return; };
            vm.PopupMultiBtn2Action = () => { vm.PopupMultiBtn1Action(); return; };
            // Traced: Multi is first set to Picker's source, then Picker is set from Multi, so
            // after both lines each holds the original PopupPickerItemSource.
            vm.PopupMultiPickerItemSource = vm.PopupPickerItemSource;
            vm.PopupPickerItemSource = vm.PopupMultiPickerItemSource;
            vm.PopupPickerOnSelection = i => { vm.PopupPickerOnCancel(); return; };
            vm.PopupPickerOnCancel = () => { vm.PopupPickerOnSelection(0); return; };
            vm.ShowGdprPopup = !vm.ShowGdprPopup;
            return c;
        }

        public void Include(ralnoVel.Core.Audio.Sink.AudioPitchDetectionSink a)
        {
            a = new ralnoVel.Core.Audio.Sink.AudioPitchDetectionSink();
            // Gives the sink a fresh AudioConfig, increments the two thresholds and adds null to
            // Sinks, so that collection's Add is referenced too.
            a.AllowableAccuracyPc = 1;
            a.Config = new ralnoVel.Core.Audio.AudioConfig();
            a.Listener = null;
            a.RequiredBufferSize += 1;
            a.RequiredMinVolume += 1;
            a.Sinks.Add(null);
        }

        public void Include(ralnoVel.Droid.Utils.SimpleAudioPlayer sap)
        {
            sap = new ralnoVel.Droid.Utils.SimpleAudioPlayer();
            // Start with an empty string and three nulls, then Stop, then Dispose: the player's
            // start, stop and release are all referenced in that order.
            sap.Start("", null, null, null);
            sap.Stop();
            sap.Dispose();
        }


    }
}
