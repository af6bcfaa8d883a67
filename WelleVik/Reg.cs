/*
 * Stores per-user settings under HKEY_CURRENT_USER, either in a product key built from the
 * application's company and product names or in subkeys of that key or of the company key.
 * Machine-wide values are read from the same product path under HKEY_LOCAL_MACHINE, trying the
 * default registry view first and then the 32-bit view. An older read path calls RegOpenKeyEx with
 * a WOW64 flag, then wraps the raw handle back into a RegistryKey by reflection.
 */
namespace WelleVik
{
	using System;
	using System.Reflection;
	using System.Runtime.InteropServices;
	using Microsoft.Win32;
	using System.Windows.Forms;

public class Reg
{ 
	// (HKEY_CURRENT_USER\Software\.....
	private static string CGSkey = "Software\\"
		+ Application.CompanyName + "\\";
	private static string APPkey = CGSkey
		+ Application.ProductName + "\\";

	/// <summary>
	/// OpenSubKey ORs one of these access masks with a eRegWow64Options value to choose the
	/// registry view.
	/// </summary>
	[Flags]
	public enum eRegistryRights
	{
		ReadKey = 131097,
		WriteKey = 131078
	}

	[Flags]
	public enum eRegWow64Options
	{
		None = 0,
		KEY_WOW64_64KEY = 0x0100,
		KEY_WOW64_32KEY = 0x0200
	}

	[DllImport("advapi32.dll", CharSet = CharSet.Unicode)]
	private static extern int RegOpenKeyEx(
		IntPtr hKey,
		string subKey,
		uint options,
		int sam,
		out IntPtr phkResult);

    /// <summary>
    /// Creates the product key when it is missing, so the first write on a fresh profile succeeds.
    /// </summary>
    public static void Set(string name, object value)
    {
		RegistryKey RK=Registry.CurrentUser;
		RK=RK.CreateSubKey(APPkey);
		if(RK==null)return;
        RK.SetValue(name, value);
        RK.Close();
    }
	
    /// <summary>
    /// Opens the key read-only; a missing product key and a missing value both yield defaultValue.
    /// </summary>
    public static object Get(string name, object defaultValue)
    {
		RegistryKey RK=Registry.CurrentUser;
		RK=RK.OpenSubKey(APPkey);
		if(RK==null)return defaultValue;
		object value = RK.GetValue(name, defaultValue);
		RK.Close();
		return value;
	}

	/// <summary>
	/// Any failure, including a nonzero RegOpenKeyEx result for a missing key, returns
	/// defaultValue.
	/// </summary>
	public static object GetLocalOld(string name, object defaultValue)
    {
		 try 
	    {
                 return OpenSubKey(Registry.LocalMachine, APPkey, false,eRegWow64Options.KEY_WOW64_32KEY).GetValue(name, defaultValue);             
        }
        catch
	    {
			return defaultValue;
	   	}
	}

	/// <summary>
	/// When the product key is absent SK is null and GetValue throws; the catch turns that into
	/// null, the same result as a missing value.
	/// </summary>
	public static object GetLocal(string name,bool reg32)
    {
		 try 
	    {
         using (RegistryKey RK = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine,
			 reg32 ? RegistryView.Registry32 : RegistryView.Default))
		 using (RegistryKey SK = RK.OpenSubKey(APPkey))
			 return SK.GetValue(name, null);
        }
        catch
	    {
			return null;
	   	}
	}

	/// <summary>
	/// Falls back to the 32-bit view only when the default view gives null, so a value present only
	/// in the 32-bit view is found on the second call.
	/// </summary>
	public static object GetLocal(string name, object defaultValue)
    {
		object o=GetLocal(name,false);
        if(o == null)o=GetLocal(name,true);
		return o ?? defaultValue;
	}

	/// <summary>
	/// Writes beside the product key, not inside it: subkey "S" becomes Software\C\S.
	/// </summary>
	public static void Set(string subkey, string name, Object value)
    {
		RegistryKey RK=Registry.CurrentUser;
		RegistryKey parent=RK=RK.CreateSubKey(CGSkey);
		if(RK==null)return;
		RK=RK.CreateSubKey(subkey);
		// The parent can be closed here because the child key holds its own handle.
		parent.Close();
		if(RK==null)return;
        RK.SetValue(name, value);
        RK.Close();
    }
	
    public static object Get(string subkey, string name, object defaultvalue)
    {
		RegistryKey RK=Registry.CurrentUser;
		RegistryKey parent=RK=RK.OpenSubKey(CGSkey);
		if(RK==null)return defaultvalue;
		RK=RK.OpenSubKey(subkey);
		parent.Close();
		if(RK==null)return defaultvalue;
		object value = RK.GetValue(name, defaultvalue);
		RK.Close();
		return value;
	}

	
    /// <summary>
    /// Same as the company-level Set, but rooted at the product key: Software\C\P\S.
    /// </summary>
    public static void SetApp(string subkey, string name, Object value)
    {
		RegistryKey RK=Registry.CurrentUser;
		RegistryKey parent=RK=RK.CreateSubKey(APPkey);
		if(RK==null)return;
		RK=RK.CreateSubKey(subkey);
		parent.Close();
		if(RK==null)return;
        RK.SetValue(name, value);
        RK.Close();
    }
	
    public static object GetApp(string subkey, string name, object defaultvalue)
    {
		RegistryKey RK=Registry.CurrentUser;
		RegistryKey parent=RK=RK.OpenSubKey(APPkey);
		if(RK==null)return defaultvalue;
		RK=RK.OpenSubKey(subkey);
		parent.Close();
		if(RK==null)return defaultvalue;
		object value = RK.GetValue(name, defaultvalue);
		RK.Close();
		return value;
	}
	

	/// <summary>
	/// Passing false means a missing value is ignored rather than raising an error.
	/// </summary>
	public static void Delete(string name)
    {
		RegistryKey RK=Registry.CurrentUser;
		RK=RK.CreateSubKey(APPkey);
		if(RK==null)return;
        RK.DeleteValue(name, false);
        RK.Close();
    }
	
	/// <summary>
	/// Removes a subkey of the company key. False suppresses the error for a missing subkey, but a
	/// subkey that has its own subkeys still makes DeleteSubKey throw.
	/// </summary>
	public static void DeleteSubKey(string subkey)
    {
		RegistryKey RK=Registry.CurrentUser;
		RK=RK.OpenSubKey(CGSkey,true);
		if(RK==null)return;
        RK.DeleteSubKey(subkey, false);
        RK.Close();
    }
	
	 /// <summary>
	 /// The product key's own name is among the names listed. Returns null, not an empty array,
	 /// when the company key is missing.
	 /// </summary>
	 public static string[] GetSubKeys()
    {
		RegistryKey RK=Registry.CurrentUser;
		RK=RK.OpenSubKey(CGSkey);
		if(RK==null)return null;
		string[] names = RK.GetSubKeyNames();
		RK.Close();
		return names;
	}
	
	 public static string[] GetAppSubKeys()
    {
		RegistryKey RK=Registry.CurrentUser;
		RK=RK.OpenSubKey(APPkey);
		if(RK==null)return null;
		string[] names = RK.GetSubKeyNames();
		RK.Close();
		return names;
	}


    /// <summary>
    /// The returned key owns its native handle, so the caller must close or dispose it.
    /// </summary>
    public static RegistryKey OpenSubKey(
		RegistryKey pParentKey,
		string pSubKeyName,
		bool pWriteable,
		eRegWow64Options pOptions)
    {
        if (pParentKey == null || GetRegistryKeyHandle(pParentKey).Equals(IntPtr.Zero))
        {
            throw new Exception("OpenSubKey: Parent key is not open");
        }

        eRegistryRights lRegistryRights = eRegistryRights.ReadKey;
        if (pWriteable)
        {
            // Write access replaces the read mask instead of adding to it.
            lRegistryRights = eRegistryRights.WriteKey;
        }
        IntPtr lResultSubKey;
        int lResult = RegOpenKeyEx(
            GetRegistryKeyHandle(pParentKey),
            pSubKeyName,
            0,
            (int)lRegistryRights | (int)pOptions,
            out lResultSubKey);
        if (lResult != 0)
        {
			System.ComponentModel.Win32Exception win32Exception = new System.ComponentModel.Win32Exception(lResult);
            throw new Exception(
            	"OpenSubKey: Exception encountered opening key", win32Exception);
        }
        return PointerToRegistryKey(lResultSubKey, pWriteable, true);
    }

	/// <summary>
	/// Depends on the framework RegistryKey having a non-public field named hkey that holds a
	/// SafeHandle.
	/// </summary>
	private static IntPtr GetRegistryKeyHandle(RegistryKey pRegisteryKey)
	{
		Type lType = Type.GetType("Microsoft.Win32.RegistryKey");
		FieldInfo lFieldInfo = lType.GetField(
			"hkey",
			BindingFlags.Instance | BindingFlags.NonPublic);
		System.Runtime.InteropServices.SafeHandle lHandle =
			(System.Runtime.InteropServices.SafeHandle)lFieldInfo.GetValue(pRegisteryKey);
		return lHandle.DangerousGetHandle();
	}

	/// <summary>
	/// Invokes the non-public constructors SafeRegistryHandle(IntPtr, bool) and
	/// RegistryKey(SafeRegistryHandle, bool, RegistryView). With pOwnsHandle true, disposing the
	/// result releases the handle.
	/// </summary>
	private static RegistryKey PointerToRegistryKey(
		IntPtr hKey,
		bool pWritable,
		bool pOwnsHandle)
	{
		// Create a SafeHandles.SafeRegistryHandle from the handle:
		BindingFlags privateConstructors =
			BindingFlags.Instance | BindingFlags.NonPublic;
		Type safeRegistryHandleType =
			typeof(Microsoft.Win32.SafeHandles.SafeHandleZeroOrMinusOneIsInvalid).Assembly
            .GetType("Microsoft.Win32.SafeHandles.SafeRegistryHandle");
		Type[] safeRegistryHandleConstructorTypes =
			{
				typeof(IntPtr),
				typeof(bool)
			};

		System.Reflection.ConstructorInfo safeRegistryHandleConstructor =
			safeRegistryHandleType.GetConstructor(
				privateConstructors | BindingFlags.Public,
				null, // Binder
				safeRegistryHandleConstructorTypes,
				null); // ParameterModifier[]
		Object safeHandle =
			safeRegistryHandleConstructor.Invoke(
				new Object[] { hKey, pOwnsHandle });

		// Create a new Registry key using the private constructor using the
		// SafeRegistryHandle created above:
		Type registryKeyType = typeof(Microsoft.Win32.RegistryKey);
		Type[] registryKeyConstructorTypes = new Type[]
                {
					safeRegistryHandleType,
                    typeof(bool),
					typeof(RegistryView)
					};
		System.Reflection.ConstructorInfo registryKeyConstructor =
			registryKeyType.GetConstructor(
				privateConstructors,
				null, // Binder
				registryKeyConstructorTypes,
				null); // ParameterModifier[]
		// The key records the Default view whatever WOW64 flag opened the handle.
		RegistryKey result = (Microsoft.Win32.RegistryKey)registryKeyConstructor.Invoke(
			new Object[] { safeHandle, pWritable, RegistryView.Default });
		return result;
	}
}
}
