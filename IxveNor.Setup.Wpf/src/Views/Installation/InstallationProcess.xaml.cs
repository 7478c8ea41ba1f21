/*
 * Shows the installation progress page. On load, three separate Loaded handlers run a slideshow of
 * view-model images, the installation itself and the progress refresh, their awaits interleaving
 * on the UI thread. The slideshow alternates between two Image controls, so one fades out while
 * the other fades in. When the installation ends, its handler clears the shared flag that keeps
 * the slideshow loop running and navigates to the success page, or reverts first and goes to the
 * canceled page. Clicking a slide opens its link.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using Microsoft.Extensions.Logging;
using IxveNor.Setup.Models.Extensions;
using IxveNor.Setup.Manager;
using IxveNor.Setup.Wpf.ViewModels.Pages;

namespace IxveNor.Setup.Wpf.Views.Installation
{
    /// <summary>
    /// Interaction logic for InstallationProcess.xaml
    /// </summary>
    public partial class InstallationProcess : UserControl
    {
        /// <summary>
        /// Position of the current slide in the view model's SlideShowElements; it wraps back to 0
        /// after the last element.
        /// </summary>
        private int SlideShowIndex { get; set; }
        /// <summary>
        /// Which of the two Image controls, 0 or 1, currently shows the slide.
        /// </summary>
        private int SlideShowImageControlIndex { get; set; }
        /// <summary>
        /// Keeps PlaySlideShow looping; it is set to false when the installation finishes or is
        /// canceled.
        /// </summary>
        private bool PlaySlideShowBoolean { get; set; } = true;

        private Image[] SlideShowImageControls { get; set; }

        public InstallationProcess()
        {
            App.Resolve<ILogger>().LogDebug("Öffne '{name}' Ansicht", nameof(InstallationProcess));
            InitializeComponent();
            Loaded += async (s, e) =>
            {
                if (DataContext is InstallationProcessViewModel vm)
                {
                    // Slideshow elements are loaded before the indices are reset and the first
                    // image is set, so SetImage has elements to read.
                    await vm.InitSlideshow();
                    SlideShowIndex = 0;
                    SlideShowImageControlIndex = 0;
                    SlideShowImageControls = new[] { Slide1, Slide2 };
                    SetImage(vm);

                    // Loops until PlaySlideShowBoolean turns false.
                    await PlaySlideShow(vm);
                }
            };
            // Each Loaded handler runs up to its first await before the next starts, so the
            // slideshow loop does not hold back the installation.
            Loaded += async (s, e) =>
            {
                if (DataContext is InstallationProcessViewModel vm)
                {
                    await vm.StartInstallation();
                    if (vm.InstallationWasCanceled())
                    {
                        await vm.RevertInstallation();
                        PlaySlideShowBoolean = false;
                        App.NavigateTo<ViewModels.Pages.InstallationCanceledViewModel>();
                        return;
                    }
                    PlaySlideShowBoolean = false;
                    App.NavigateTo<ViewModels.Pages.InstallationSuccessViewModel>();
                }
            };
            Loaded += async (s, e) =>
            {
                if (DataContext is InstallationProcessViewModel vm)
                {
                    await vm.RefreshActualProgress();
                }
            };
        }

        /// <summary>
        /// Each pass waits 8 seconds, advances both indices, puts the new slide on the other
        /// control and fades between them, then waits another 8 seconds, so a slide stays for about
        /// 16 seconds. The returned value is always true.
        /// </summary>
        private async Task<bool> PlaySlideShow(InstallationProcessViewModel vm)
        {
            while (PlaySlideShowBoolean)
            {
                await Task.Delay(8000);
                // Any exception while switching slides is swallowed, and the loop goes on to its
                // second wait.
                try
                {
                    var oldIndex = SlideShowImageControlIndex;
                    // Pre-increment then modulo toggles the control index: 0 becomes 1, and 1
                    // becomes 0.
                    SlideShowImageControlIndex = ++SlideShowImageControlIndex % 2;
                    SlideShowIndex += 1;
                    // Example with three elements: SlideShowIndex goes 0, 1, 2, then back to 0.
                    if (SlideShowIndex > vm.SlideShowElements.Count - 1)
                    {
                        SlideShowIndex = 0;
                    }

                    var oldImage = SlideShowImageControls[oldIndex];
                    var nextImage = SlideShowImageControls[SlideShowImageControlIndex];
                    // SetImage reads the updated indices, so the next slide lands on the hidden
                    // control before it fades in.
                    SetImage(vm);

                    // Both storyboards come from the SlideShow element's resources. A missing
                    // FadeOut or FadeIn is skipped without an error.
                    if (SlideShow.Resources["FadeOut"] is Storyboard fadeOut)
                    {
                        fadeOut.Clone().Begin(oldImage);
                    }

                    (SlideShow.Resources["FadeIn"] as Storyboard)?.Begin(nextImage);
                }
                catch (Exception)
                {
                }
                await Task.Delay(8000);
            }
            return true;
        }

        

        /// <summary>
        /// Puts the slide at SlideShowIndex onto the control at SlideShowImageControlIndex, with a
        /// hand cursor for slides whose key has a non-blank link. It returns early when there are
        /// no elements and swallows any other exception.
        /// </summary>
        private void SetImage(InstallationProcessViewModel vm)
        {
            if (vm.SlideShowElements.Any() == false)
            {
                return;
            }

            try
            {
                var image = SlideShowImageControls[SlideShowImageControlIndex];
                var imageElement = vm.SlideShowElements.ElementAt(SlideShowIndex);
                image.Source = imageElement.Value.Source;
                image.Cursor = string.IsNullOrWhiteSpace(imageElement.Key.Link) ? Cursors.Arrow : Cursors.Hand;
            }
            catch
            {
            }
        }

        private void ImageOnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (DataContext is InstallationProcessViewModel vm)
            {
                // The link comes from the slide currently at SlideShowIndex. A null or empty link
                // does nothing, and a failure to open it is ignored.
                var link = vm.SlideShowElements.ElementAt(SlideShowIndex).Key?.Link;
                if (!string.IsNullOrEmpty(link))
                {
                    try
                    {
                        link.OpenInBrowserWhenUrl();
                    }
                    catch
                    {
                    }
                }
            }
        }

        private void ToggleContent(object sender, MouseButtonEventArgs e)
        {
            if (DataContext is InstallationProcessViewModel vm)
            {
                vm.ToggleContent();
            }
        }
    }
}
