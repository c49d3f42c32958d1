/*
 * Static publish point for device notifications: senders call SendAsyncMessage, and the
 * subscribers of FireEventWM_Message run synchronously on the sender's thread.
 */
using System;

using CyreTo;
using Seltetec;
using Seltetec.Libreria;
using Seltetec.clases;
using System.Runtime.CompilerServices;

namespace CyreTo
{
    public class WinMSG
    {
        public delegate void EventWM_Message(uint _mensaje, IRQData _data, uint wparam, uint lparam);
        public static event EventWM_Message FireEventWM_Message;

        /// <summary>
        /// With no subscribers the message is dropped.
        /// </summary>
        public static void SendAsyncMessage(uint _mensaje, IRQData _data, uint wparam, uint lparam)
        {
            if (FireEventWM_Message != null)
                FireEventWM_Message(_mensaje, _data, wparam, lparam);
        }
        public static void SendAsyncMessage(uint _mensaje, uint wparam, uint lparam)
        {
            WinMSG.SendAsyncMessage(_mensaje, null, wparam, lparam);
        }

        /// <summary>
        /// Unsubscribes each delegate, then clears the event so later sends do nothing.
        /// </summary>
        public static void DeleteEvent()
        {
            if (FireEventWM_Message != null)
            {
                Delegate[] invkList = FireEventWM_Message.GetInvocationList();

                foreach (var item in invkList)
                {
                    FireEventWM_Message -= (EventWM_Message)item;
                }

                FireEventWM_Message = null;
            }
        }
    }
}
