/*
 * Runs a device link over a Virtual_SerialPort. Start sends device control code 9, launches the
 * receive and processing methods on background tasks, then configures and opens the port; Stop
 * sends code 10 and closes it. Both task bodies are virtual and empty here, for subclasses to
 * override. Outgoing data goes out in chunks of at most 1024 bytes: Write sends the first chunk
 * and each UpdateWrite call sends the next.
 */
using CyreTo;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace ObleLix.clases.Conexiones
{
    internal class PIPEConnection
  {
      protected const int INVALID_VALUE = -1;

      protected enum STATUS_CONNECTION { Started, Stopped };

      protected STATUS_CONNECTION status = STATUS_CONNECTION.Stopped;
      protected Virtual_SerialPort port_comm;
      internal PilaCmd pilaComandos;
      protected List<byte> bufferRecieved;

      internal PIPEConnection()
      {
          port_comm = new Virtual_SerialPort();
          pilaComandos = new PilaCmd();
          bufferRecieved = new List<byte>(); 
      }

      internal bool IsStarted
      {
          get { return status == STATUS_CONNECTION.Started; }
      }

      internal bool IsStopped
      {
          get { return status == STATUS_CONNECTION.Stopped; }
      }

      internal bool Start()
      {
          // Status becomes Started before the tasks launch, so they already see IsStarted; a
          // failed open or any exception sets it back to Stopped.
          status = STATUS_CONNECTION.Started;
          bool status_ = false;
          try
          {
              CyreTo.LibDevice.SELLEZO_SendIOControl(9);
              Task.Factory.StartNew(GetReceivedData);
              Task.Factory.StartNew(ProcessBufferedData);
              port_comm.setParams();
              bufferRecieved.Clear();
              status_ = OpenComm(true);
              if (!status_)
              {
                  status = STATUS_CONNECTION.Stopped;
              }
          }
          catch
          {
              status_ = false;
              status = STATUS_CONNECTION.Stopped;
          }
          return status_;
      }

      protected bool OpenComm(bool _open)
      {
          bool status = true;

          if (_open)
          {
              if (!this.port_comm.IsOpen)
              {
                  status = this.port_comm.Open();
              }
          }
          else
          {
              if (this.port_comm.IsOpen)
              {
                  port_comm.Close();
              }
          }
          // Closing, or opening a port that is already open, reports true; only a failed Open
          // gives false.
          return status;
      }

      internal bool Stop()
      {
          CyreTo.LibDevice.SELLEZO_SendIOControl(10);
          status = STATUS_CONNECTION.Stopped;
          OpenComm(false);
          return true;
      }

      internal virtual void GetReceivedData()
      {

      }

      protected bool IsValidValue(int _value)
      {
          return _value != INVALID_VALUE;
      }

      protected virtual bool IsStartData(List<byte> _buffer)
      {
        // Example: the bytes ###AB match, while ###A fails because it has only four bytes.
        return _buffer.Count >= 5 && _buffer[0] == '#' && _buffer[1] == '#' && _buffer[2] == '#';
      }

      protected virtual void ProcessBufferedData()
      {

      }
      protected const int TAM2SEND = 1024;
      int counter = 0;
      int tam2write = 0;
      byte[] localdata;
      internal void Write(byte [] data)
      {
          // Working on a copy means later changes to the caller's array do not affect pending
          // chunks; a new Write restarts from offset 0 and drops any unsent rest.
          localdata = (byte[])data.Clone(); 
          counter = 0;
          tam2write = 0;
          writeUnique();
      }
      protected void writeUnique()
      {
          if (counter < localdata.Length)
          {
              // Example: 2500 bytes go out as 1024, 1024 and 452 over three calls, and later calls
              // send nothing. Write must come before UpdateWrite, since localdata is null until
              // then.
              tam2write = (localdata.Length - counter) >= TAM2SEND ? TAM2SEND : (localdata.Length - counter);
              port_comm.SELLEZOWrite(localdata, counter, tam2write);
              counter += tam2write; 
          }
      }
      internal void UpdateWrite()
      {
          writeUnique();
      }
   }
}
