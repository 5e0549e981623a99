/*
 * Lets the user attach a file to a leave request in one of three ways, each bound to its own
 * command: take a photo with the camera, choose a photo from the device, or choose any file. Every
 * handler follows the same path. It suspends the screen timeout, shows a loading message, runs the
 * Xamarin.Essentials picker and reads the whole file into a byte array. It then wraps the bytes in
 * a LeaveDocument and pops the page with a ResponseData, the type BookLeaveViewModel.ReverseInit
 * checks for before adding the document to its list.
 */
using System;
using System.IO;
using TimeAndAttendance.Extensions;
using TimeAndAttendance.Helpers;
using TimeAndAttendance.Models;
using TimeManagerWebClient.Enums;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace TimeAndAttendance.ViewModels
{
    public class BookLeaveSelectDocumentViewModel : BaseViewModel
    {
        public Command TakePhoto { get; }
        public Command PickPhoto { get; }
        public Command PickDocument { get; }


        public BookLeaveSelectDocumentViewModel()
        {
            this.TakePhoto = new Command(this.DoTakePhoto);
            this.PickPhoto = new Command(this.DoPickPhoto);
            this.PickDocument = new Command(this.DoPickDocument);
        }

        /// <summary>
        /// This is async void because it is a Command callback that nothing awaits, so every
        /// exception has to be handled in here; the final catch-all does this by showing the
        /// exception's message.
        /// </summary>
        private async void DoTakePhoto()
        {
            try
            {
                // The screen timeout is off while the camera is open, so the idle limit cannot
                // fire mid-capture. The finally block turns it back on whether the capture
                // succeeds, fails or is cancelled.
                ScreenTimeoutManager.Enabled = false;
                this.SetLoadingRunning("Taking photo...");

                FileResult frPhoto = await MediaPicker.CapturePhotoAsync();

                // A null result means no photo came back, as when the user cancels; the page then
                // stays open and returns nothing.
                if (frPhoto != null)
                {
                    byte[] arrPhoto = null;

                    // The file is read fully into memory, so the array holds the whole file. The
                    // source stream is disposed before ToArray copies the buffer out.
                    using (MemoryStream msStream = new MemoryStream())
                    {
                        using (Stream sPhoto = await frPhoto.OpenReadAsync())
                        {
                            await sPhoto.CopyToAsync(msStream);
                        }

                        arrPhoto = msStream.ToArray();
                    }

                    // This one is tagged as an image, unlike the file picker path, which uses the
                    // two-argument constructor.
                    await this.PopPageAsync(new ResponseData(new LeaveDocument(frPhoto.FileName, DocumentTypeEnum.Image, arrPhoto)));
                }
            }
            catch (FeatureNotSupportedException ex)
            {
                // These specific Xamarin.Essentials exceptions are caught ahead of the general
                // catch, so they get a friendly message instead of the raw exception text.
                await this.DisplayAlertAsync("Error", "Sorry, taking photos is not supported on this device.", "OK");
            }
            catch (PermissionException ex)
            {
                await this.DisplayAlertAsync("Error", "Sorry, you have denied this app permission to take photos.", "OK");
            }
            catch (Exception ex)
            {
                await this.DisplayAlertAsync("Error", ex.Message, "OK");
            }
            finally
            {
                this.SetLoadingComplete();
                ScreenTimeoutManager.Enabled = true;
            }
        }

        /// <summary>
        /// Same flow as DoTakePhoto, but it takes an existing image from the device instead of the
        /// camera.
        /// </summary>
        private async void DoPickPhoto()
        {
            try
            {
                ScreenTimeoutManager.Enabled = false;
                this.SetLoadingRunning("Picking photo...");

                FileResult frPhoto = await MediaPicker.PickPhotoAsync();

                if (frPhoto != null)
                {
                    byte[] arrPhoto = null;

                    using (MemoryStream msStream = new MemoryStream())
                    {
                        using (Stream sPhoto = await frPhoto.OpenReadAsync())
                        {
                            await sPhoto.CopyToAsync(msStream);
                        }

                        arrPhoto = msStream.ToArray();
                    }

                    await this.PopPageAsync(new ResponseData(new LeaveDocument(frPhoto.FileName, DocumentTypeEnum.Image, arrPhoto)));
                }
            }
            catch (FeatureNotSupportedException ex)
            {
                await this.DisplayAlertAsync("Error", "Sorry, picking photos is not supported on this device.", "OK");
            }
            catch (PermissionException ex)
            {
                await this.DisplayAlertAsync("Error", "Sorry, you have denied this app permission to access photos.", "OK");
            }
            catch (Exception ex)
            {
                await this.DisplayAlertAsync("Error", ex.Message, "OK");
            }
            finally
            {
                this.SetLoadingComplete();
                ScreenTimeoutManager.Enabled = true;
            }
        }

        /// <summary>
        /// Same flow again, using FilePicker with no options, so the choice is not limited to
        /// images.
        /// </summary>
        private async void DoPickDocument()
        {
            try
            {
                ScreenTimeoutManager.Enabled = false;
                this.SetLoadingRunning("Picking document...");

                FileResult frDocument = await FilePicker.PickAsync();

                if (frDocument != null)
                {
                    byte[] arrDocument = null;

                    using (MemoryStream msStream = new MemoryStream())
                    {
                        using (Stream sDocument = await frDocument.OpenReadAsync())
                        {
                            await sDocument.CopyToAsync(msStream);
                        }

                        arrDocument = msStream.ToArray();
                    }

                    await this.PopPageAsync(new ResponseData(new LeaveDocument(frDocument.FileName, arrDocument)));
                }
            }
            catch (FeatureNotSupportedException ex)
            {
                await this.DisplayAlertAsync("Error", "Sorry, picking photos is not supported on this device.", "OK");
            }
            catch (PermissionException ex)
            {
                await this.DisplayAlertAsync("Error", "Sorry, you have denied this app permission to access photos.", "OK");
            }
            catch (Exception ex)
            {
                await this.DisplayAlertAsync("Error", ex.Message, "OK");
            }
            finally
            {
                this.SetLoadingComplete();
                ScreenTimeoutManager.Enabled = true;
            }
        }


        /// <summary>
        /// Immutable result handed back to the previous page. It carries a single document, so each
        /// visit to this page adds at most one attachment.
        /// </summary>
        public class ResponseData
        {
            public LeaveDocument Document { get; }


            public ResponseData(LeaveDocument ldDocument)
            {
                this.Document = ldDocument;
            }
        }
    }
}
