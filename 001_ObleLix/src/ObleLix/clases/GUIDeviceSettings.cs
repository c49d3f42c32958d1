/*
 * Keeps one shared settings object naming the control type, pad or wheel, and persists it as XML
 * in the device folder. Load reads the file into a new instance that replaces the shared one; when
 * the file is missing, it sets the pad default and writes that out. Save serializes the shared
 * instance. Only the public settable property is written, and the two read-only checks are derived
 * from it.
 */
using System.IO;
using System.Xml.Serialization;

namespace ObleLix.clases
{
  public class GUIDeviceSettings
  {
    public enum TYPE_CONTROL { PAD_CONTROL, WHEEL_CONTROL};

    public TYPE_CONTROL Type_NUM_CONTROL { get; set; }
    #region #### Declarations 

    private const string _FILE_ = "GUIDeviceSettings.xml";
    private static GUIDeviceSettings instance;

    #endregion #### esto end Declarations 

    #region #### Constructor & Init

    protected GUIDeviceSettings()
    {
    }

    public bool IsWheelControl
    {
        get { return Type_NUM_CONTROL == TYPE_CONTROL.WHEEL_CONTROL; }
    }
    
    public bool IsPadControl
    {
        get { return Type_NUM_CONTROL == TYPE_CONTROL.PAD_CONTROL; }
    }

    // This is not thread safe
    public static GUIDeviceSettings Instance
    {
      // Creates the instance lazily; a later Load may replace it with a deserialized one, so an
      // old reference can go stale.
      get
      {
        if (instance == null)
        {
          instance = new GUIDeviceSettings();
        }

        return instance;
      }
    }

    #endregion #### esto end Constructor & Init

    #region #### persistence
    protected string FilePath
    {
        get {
          return Path.Combine(CyreTo.UtilPath.DevicePath, _FILE_);
        }
    }

    public static bool Save()
    {
        // True means success; any exception gives false, including a null instance when Save runs
        // before Instance or Load.
        bool error = true;
        StreamWriter SW = null;
        try
        {  
            XmlSerializer writter = new XmlSerializer(typeof(GUIDeviceSettings));
            SW = new StreamWriter(instance.FilePath);
            writter.Serialize(SW, instance);
        }
        catch
        {
            error = false;
        }
        finally
        {
            if (SW != null) SW.Close();
        }
        return (error);
    }

    public static bool Load()
    {
        bool error = true;  
         
        if(!File.Exists(Instance.FilePath))
        {          
            instance.loadDefault();
            // The result of this Save is ignored, so Load returns true here even if writing
            // failed.
            GUIDeviceSettings.Save();
        }
        else
        {
            StreamReader srFile = null;
            try
            {
                XmlSerializer reader = new XmlSerializer(typeof(GUIDeviceSettings));
                srFile = new StreamReader(instance.FilePath);
                instance = (GUIDeviceSettings)reader.Deserialize(srFile);
            }
            catch
            {
                // After a read or parse failure, the previous instance stays in place.
                error = false;
            }
            finally
            {
                if (srFile != null) srFile.Close();
            }
        }

        return (error);
    }
  #endregion #### end persistence

   protected void loadDefault()
   {
        Type_NUM_CONTROL = TYPE_CONTROL.PAD_CONTROL;
   }

  }
}
