/*
 * Gathers this host's IPv4 addresses, resolved through DNS for its own host name, into a static
 * list that is shared between calls. It also reports which of those addresses looks like a
 * local-network one.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;

namespace CyreTo
{
    public class EthernetUtils
    {
        static List<string> iplist = new List<string>();

        public static List<string> GetListIP()
        {
            return iplist;
        }

        /// <summary>
        /// Every call empties iplist first, so a list obtained earlier from GetListIP shows only
        /// the latest search. The result is an index into that list.
        /// </summary>
        public static int  SearchIPLocal()
        {
            iplist.Clear();

            IPAddress[] addrs = Dns.GetHostAddresses(Dns.GetHostName());
            Int32 contador = 0;
            Int32 retInt = -1;

            foreach (IPAddress addr in addrs)
            {
                if (addr.AddressFamily == AddressFamily.InterNetwork)
                {
                    String svalue = addr.ToString();
                    iplist.Add(svalue);
                    if (svalue.StartsWith("10.") || svalue.StartsWith("192."))
                    {
                        retInt = contador;
                        
                    }
                    contador++;
                }
            }

            return retInt ;
        }

    }
}
