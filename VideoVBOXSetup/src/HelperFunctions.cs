/*
 * Shared static helpers. They turn unit enums to and from the short strings used for them, and
 * hit-test the UI during drag and drop. They also open the single connected unit's COM port, and
 * show exception text through the InformationMessage resource. WaitForPriority lets queued
 * dispatcher work run before the caller goes on. The remaining methods give the x86 Program Files
 * folder and the red dot image Uri. Each unit enum has a string method and a Get method that
 * reverse each other for the listed values; an unknown string gives a fixed default.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using VideoVBOXSetup.Data_Linked_Elements;
using Melmevo.Comms.ModuleLowLevel;
using System.Windows.Media;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Shapes;
using System.Windows.Threading;
using System.Windows.Interop;
using Microsoft.Win32;

namespace VideoVBOXSetup
{
    static class HelperFunctions
    {
        /// <summary>
        /// An enum value not listed in the switch gives the empty string.
        /// </summary>
        internal static string SpeedUnits(VideoVBOXSetup.Data_Linked_Elements.SpeedUnits units)
        {
            string ret = string.Empty;
            switch (units)
            {
                case VideoVBOXSetup.Data_Linked_Elements.SpeedUnits.fps:
                    ret = "fps";
                    break;
                case VideoVBOXSetup.Data_Linked_Elements.SpeedUnits.kmh:
                    ret = "kmh";
                    break;
                case VideoVBOXSetup.Data_Linked_Elements.SpeedUnits.knots:
                    ret = "knots";
                    break;
                case VideoVBOXSetup.Data_Linked_Elements.SpeedUnits.mph:
                    ret = "mph";
                    break;
                case VideoVBOXSetup.Data_Linked_Elements.SpeedUnits.mps:
                    ret = "mps";
                    break;
            }
            return ret;
        }

        /// <summary>
        /// Comparison ignores case, and any string not matched, "kmh" included, gives kmh; a null
        /// argument throws at ToLower.
        /// </summary>
        internal static VideoVBOXSetup.Data_Linked_Elements.SpeedUnits GetSpeedUnits(string units)
        {
            VideoVBOXSetup.Data_Linked_Elements.SpeedUnits ret = VideoVBOXSetup.Data_Linked_Elements.SpeedUnits.kmh;
            units = units.ToLower();
            if (units == "fps")
            {
                ret = VideoVBOXSetup.Data_Linked_Elements.SpeedUnits.fps;
            }
            else
            {
                if (units == "knots")
                {
                    ret = VideoVBOXSetup.Data_Linked_Elements.SpeedUnits.knots;
                }
                else
                {
                    if (units == "mph")
                    {
                        ret = VideoVBOXSetup.Data_Linked_Elements.SpeedUnits.mph;
                    }
                    else
                    {
                        if (units == "mps")
                        {
                            ret = VideoVBOXSetup.Data_Linked_Elements.SpeedUnits.mps;
                        }
                    }
                }
            }

            return ret;
        }

        /// <summary>
        /// Inverse of GetAccelerationUnits: G gives "g", ms2 gives "mpsps" and fts2 gives "fpsps".
        /// </summary>
        internal static string AccelUnits(VideoVBOXSetup.Data_Linked_Elements.AccelerationUnits units)
        {
            string ret = string.Empty;
            switch (units)
            {
                case VideoVBOXSetup.Data_Linked_Elements.AccelerationUnits.G:
                    ret = "g";
                    break;
                case VideoVBOXSetup.Data_Linked_Elements.AccelerationUnits.ms2:
                    ret = "mpsps";
                    break;
                case VideoVBOXSetup.Data_Linked_Elements.AccelerationUnits.fts2:
                    ret = "fpsps";
                    break;
            }
            return ret;
        }

        /// <summary>
        /// "g" has no test of its own and reaches G through the default, as does any unknown
        /// string, so "xyz" also gives G.
        /// </summary>
        internal static VideoVBOXSetup.Data_Linked_Elements.AccelerationUnits GetAccelerationUnits(string units)
        {
            VideoVBOXSetup.Data_Linked_Elements.AccelerationUnits ret = VideoVBOXSetup.Data_Linked_Elements.AccelerationUnits.G;
            units = units.ToLower();
            if (units == "fpsps")
            {
                ret = VideoVBOXSetup.Data_Linked_Elements.AccelerationUnits.fts2;
            }
            else
            {
                if (units == "mpsps")
                {
                    ret = VideoVBOXSetup.Data_Linked_Elements.AccelerationUnits.ms2;
                }
            }
            return ret;
        }

        /// <summary>
        /// Kilometres are written as "km" and nautical miles as "nautmiles", the forms
        /// GetDistanceUnits looks for.
        /// </summary>
        internal static string DistanceUnits(VideoVBOXSetup.Data_Linked_Elements.DistanceUnits units)
        {
            string ret = string.Empty;
            switch (units)
            {
                case VideoVBOXSetup.Data_Linked_Elements.DistanceUnits.feet:
                    ret = "feet";
                    break;
                case VideoVBOXSetup.Data_Linked_Elements.DistanceUnits.kilometres:
                    ret = "km";
                    break;
                case VideoVBOXSetup.Data_Linked_Elements.DistanceUnits.metres:
                    ret = "metres";
                    break;
                case VideoVBOXSetup.Data_Linked_Elements.DistanceUnits.miles:
                    ret = "miles";
                    break;
                case VideoVBOXSetup.Data_Linked_Elements.DistanceUnits.nauticalmiles:
                    ret = "nautmiles";
                    break;
            }
            return ret;
        }

        /// <summary>
        /// "metres" is matched only through the default, so any unknown string also gives metres.
        /// </summary>
        internal static VideoVBOXSetup.Data_Linked_Elements.DistanceUnits GetDistanceUnits(string units)
        {
            VideoVBOXSetup.Data_Linked_Elements.DistanceUnits ret = VideoVBOXSetup.Data_Linked_Elements.DistanceUnits.metres;
            units = units.ToLower();
            if (units == "feet")
            {
                ret = VideoVBOXSetup.Data_Linked_Elements.DistanceUnits.feet;
            }
            else
            {
                if (units == "km")
                {
                    ret = VideoVBOXSetup.Data_Linked_Elements.DistanceUnits.kilometres;
                }
                else
                {
                    if (units == "miles")
                    {
                        ret = VideoVBOXSetup.Data_Linked_Elements.DistanceUnits.miles;
                    }
                    else
                    {
                        if (units == "nautmiles")
                        {
                            ret = VideoVBOXSetup.Data_Linked_Elements.DistanceUnits.nauticalmiles;
                        }
                    }
                }
            }
            return ret;
        }

        /// <summary>
        /// location is relative to uc, and only the topmost visual at that point is tested. On a
        /// match the Image goes into i; on false, i keeps its value. A hit on a StackPanel itself,
        /// for example its background, counts only when its first child is an Image.
        /// </summary>
        internal static bool CheckForMouseOverImage(UserControl uc, Point location, ref Image i)
        {
            bool result = false;
            HitTestResult hr = VisualTreeHelper.HitTest(uc, location);
            if (hr != null)
            {
                if (hr.VisualHit is Image)
                {
                    result = true;
                    i = ((Image)hr.VisualHit);
                }
                else if (hr.VisualHit is StackPanel)
                {
                    if ((((StackPanel)(hr.VisualHit)).Children.Count > 0) && ((((StackPanel)(hr.VisualHit)).Children[0]) is Image))
                    {
                        result = true;
                        i = ((Image)((StackPanel)hr.VisualHit).Children[0]);
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Walks up the visual tree from the visual hit at location until it finds a SceneDesigner,
        /// a Line or the current CameraPreview element. It returns false when the tree runs out or
        /// nothing was hit.
        /// </summary>
        internal static bool CheckForMouseOverMainViewWindow(Window w, Point location)
        {
            bool result = false;
            HitTestResult hr = VisualTreeHelper.HitTest(w, location);
            SceneProperties currentSceneProperties = (SceneProperties)Application.Current.Resources["currentSceneProperties"];
            if (hr != null)
            {
                DependencyObject dep = hr.VisualHit;
                while ((dep != null) && (!result))
                {
                    if ((dep is SceneDesigner) || (dep is Line) || (dep == currentSceneProperties.CameraPreview))
                    {
                        result = true;
                    }
                    else
                    {
                        dep = VisualTreeHelper.GetParent(dep);
                    }
                }
            }
            return result;
        }

        internal static bool SelectMelmevoCOMPort(COMPort applicationPort)
        {
            // This overload always shows the user messages.
            return SelectMelmevoCOMPort(applicationPort, true);
        }

        internal static bool SelectMelmevoCOMPort(COMPort applicationPort, bool ShowMessage)
        {
            bool result = false;
            try
            {
                // The two numbers are passed to GetMelmevoPort unchanged; the count of ports it
                // returns picks the case below.
                List<string> portList = applicationPort.GetMelmevoPort(6017, 2640);
                switch (portList.Count)
                {
                    case 0:
                        {
                            if (ShowMessage)
                            {
                                ((InformationMessage)Application.Current.Resources["InformationMessage"]).ShowInformationMessage((string)Application.Current.Resources["Information"],
                                ((string)Application.Current.Resources["UnableToDetectUnit"] + '\r' + '\n' +
                                (string)Application.Current.Resources["EnsureUnitConnectedAndPoweredUp"]));
                            }
                            break;
                        }
                    // A port is opened only when exactly one is found, so several connected units
                    // open none.
                    case 1:
                        {
                            try
                            {
                                // If Open returns false, the result stays false and no message is
                                // shown.
                                if (applicationPort.Open(portList[0]))
                                {
                                    result = true;
                                }
                            }
                            catch (Melmevo.Comms.LowLevel.CommPortException)
                            {
                                if (ShowMessage)
                                {
                                    ((InformationMessage)Application.Current.Resources["InformationMessage"]).ShowInformationMessage((string)Application.Current.Resources["Information"],
                                    ((string)Application.Current.Resources["UnableToOpenCOMPort"] + " " + portList[0] + '\r' + '\n' +
                                    (string)Application.Current.Resources["EnsureAllOtherApplicationsAreClosed"]));
                                }
                            }
                            break;
                        }
                    default:
                        //multiple ports found
                        {
                            if (ShowMessage)
                            {
                                ((InformationMessage)Application.Current.Resources["InformationMessage"]).ShowInformationMessage((string)Application.Current.Resources["Information"],
                                ((string)Application.Current.Resources["MultipleUnitsDetected"] + '\r' + '\n' +
                                (string)Application.Current.Resources["RemoveExtraUnits"]));
                            }
                            break;
                        }
                }
            }
            catch (Exception)
            {
                WmiErrorWindow wmiErrorWindow = new WmiErrorWindow();
                wmiErrorWindow.ShowDialog();
            }

            return result;
        }

        /// <summary>
        /// Shows the message of ex and of each inner exception, one per line. For example, "A"
        /// wrapping "B" wrapping "C" gives "A", "B" and "C" on three lines.
        /// </summary>
        internal static void ShowErrorMessage(Exception ex)
        {
            StringBuilder message = new StringBuilder(ex.Message);
            Exception nextEx;
            while ((nextEx = ex.InnerException) != null)
            {
                message.Append(Environment.NewLine);
                message.Append(nextEx.Message);
                // Moving ex down one level lets the loop condition read the next inner exception.
                ex = ex.InnerException;
            }
            ((InformationMessage)Application.Current.Resources["InformationMessage"]).ShowInformationMessage((string)Application.Current.Resources["Information"], message.ToString());
        }

        internal static void WaitForPriority()
        {
            // With ContextIdle the frame ends only after layout, rendering and input work queued
            // at higher priority has run.
            WaitForPriority(DispatcherPriority.ContextIdle);
        }

        /// <summary>
        /// Pushes a nested dispatcher frame and queues a callback at the given priority that ends
        /// the frame. The call returns once all work queued at higher priority has run, and the
        /// caller's thread keeps handling messages meanwhile.
        /// </summary>
        internal static void WaitForPriority(DispatcherPriority priority)
        {
            DispatcherFrame frame = new DispatcherFrame();
            DispatcherOperation dispatcherOperation = Dispatcher.CurrentDispatcher.BeginInvoke(priority, new DispatcherOperationCallback(ExitFrameOperation), frame);
            Dispatcher.PushFrame(frame);
            // If the frame ended some other way before the callback ran, aborting it keeps the
            // callback from running later.
            if (dispatcherOperation.Status != DispatcherOperationStatus.Completed)
            {
                dispatcherOperation.Abort();
            }
        }

        /// <summary>
        /// obj is always the frame passed to BeginInvoke; setting Continue to false makes PushFrame
        /// return.
        /// </summary>
        private static Object ExitFrameOperation(Object obj)
        {
            ((DispatcherFrame)obj).Continue = false;
            return null;
        }

        internal static string GetProgramFilesx86()
        {
            // True for a 64-bit process, where IntPtr.Size is 8, or for a 32-bit process under
            // WOW64, where PROCESSOR_ARCHITEW6432 is set. On a 32-bit system the plain
            // ProgramFiles variable is used.
            if (8 == IntPtr.Size || (!String.IsNullOrEmpty(Environment.GetEnvironmentVariable("PROCESSOR_ARCHITEW6432"))))
            {						
				return Environment.GetEnvironmentVariable("ProgramFiles(x86)");
            }
			return Environment.GetEnvironmentVariable("ProgramFiles");
        }

        internal static Uri GetRedDotUri()
        {
            // The application's RedDot resource wins; if none is found, the pack Uri of the image
            // built into the application is used.
            Uri redDotUri = (Uri)Application.Current.Resources["RedDot"];
            if (redDotUri == null)
            {
                return new Uri(@"pack://application:,,,/Data_Linked_Elements/Base/RED DOT.png");
            }
            return redDotUri;
        }
    }
}
