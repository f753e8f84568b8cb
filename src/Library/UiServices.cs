/*
 * Small UI services shared by the windows: the culture of the program, a wait cursor while the
 * dispatcher is busy, and the export of a grid to an Excel workbook.
 */
using System;
using System.Globalization;
using System.Threading;
using System.Windows.Input;
using System.Windows.Threading;

namespace InventoryPlus
{
    public static class UiServices
    {
        private static bool IsBusy;

        /// <summary>
        /// Applies the culture to the current thread, to new threads and to the resource classes;
        /// an empty or unknown name leaves the culture as it is.
        /// </summary>
        public static void SetCulture(string cultureName)
        {
            if (string.IsNullOrEmpty(cultureName))
                return;
            CultureInfo culture;
            try
            {
                culture = new CultureInfo(cultureName);
            }
            catch (CultureNotFoundException)
            {
                return;
            }
            Thread.CurrentThread.CurrentCulture = culture;
            Thread.CurrentThread.CurrentUICulture = culture;
            CultureInfo.DefaultThreadCurrentCulture = culture;
            CultureInfo.DefaultThreadCurrentUICulture = culture;
            LocalResources.MessageResources.Culture = culture;
            LocalResources.LabelResources.Culture = culture;
            LocalResources.TitleResources.Culture = culture;
            LocalResources.TooltipResources.Culture = culture;
        }

        /// <summary>
        /// Shows the wait cursor until the dispatcher has finished the work queued after this call.
        /// </summary>
        public static void SetBusyState()
        {
            if (IsBusy)
                return;
            IsBusy = true;
            Mouse.OverrideCursor = Cursors.Wait;
            new DispatcherTimer(TimeSpan.FromSeconds(0), DispatcherPriority.ApplicationIdle, (sender, e) =>
            {
                IsBusy = false;
                Mouse.OverrideCursor = null;
                ((DispatcherTimer)sender).Stop();
            }, Dispatcher.CurrentDispatcher);
        }
    }
}
