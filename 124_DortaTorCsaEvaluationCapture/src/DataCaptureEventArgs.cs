/*
 * Carries one capture status change to event handlers: the new status, the status it replaced and
 * the capture tag it applies to. All three are set only by the constructors, so handlers cannot
 * alter them.
 */
using DortaTor.Csa.Evaluation.Capture.Enumerations;
using System;

namespace DortaTor.Csa.Evaluation.Capture
{

   /// <summary>
   ///   Defines capture data event arguments
   /// </summary>
   public class DataCaptureEventArgs : EventArgs
   {
      [Obsolete("Use alternate constructor and supply changed status")]
      public DataCaptureEventArgs()
      {
         // This form marks both statuses Unknown and the tag empty, so handlers cannot tell which
         // change happened.
         UpdatedStatus = CaptureStatus.Unknown;
         OldStatus = CaptureStatus.Unknown;
         Tag = string.Empty;
      }

      public DataCaptureEventArgs(CaptureStatus updatedStatus, CaptureStatus oldStatus, string tag)
      {
         UpdatedStatus = updatedStatus;
         OldStatus = oldStatus;
         // The tag is stored unchecked, so it may be null.
         Tag = tag;
      }

      public CaptureStatus UpdatedStatus { get; private set; }

      public CaptureStatus OldStatus { get; private set; }

      public string Tag { get; private set; }
   }
}
