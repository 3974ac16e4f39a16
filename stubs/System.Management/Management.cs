// Stand-in for the WMI client classes (System.Management): the scope names a machine, this
// machine is served from Linux by Cimv2.cs, any other name fails as an unreachable WMI host does.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace System.Management
{
	public class ConnectionOptions
	{
		public string Username;
		public string Password;
	}

	public class ManagementScope
	{
		internal string Path;

		/// <summary>
		/// The options are ignored here, so no user name or password ever reaches a host; real WMI
		/// uses them to log on to a remote machine.
		/// </summary>
		public ManagementScope(string path, ConnectionOptions options)
		{
			Path = path;
		}
	}

	public class ObjectQuery
	{
		internal string Text;

		public ObjectQuery(string text)
		{
			Text = text;
		}
	}

	public class PropertyData
	{
		public string Name;
		public object Value;
	}

	public class PropertyDataCollection : List<PropertyData>
	{
	}

	public class ManagementBaseObject
	{
		public PropertyDataCollection Properties = new PropertyDataCollection();

		// Names are case-insensitive as in WMI; an unknown name throws, as WMI does.
		public object this[string name]
		{
			get
			{
				PropertyData p = Find(name);
				if (p == null)
					throw new Exception("Not found");
				return p.Value;
			}
			// Setting a name the object does not have adds it in this stub, where WMI throws.
			set
			{
				PropertyData p = Find(name);
				if (p == null)
					Properties.Add(p = new PropertyData { Name = name });
				p.Value = value;
			}
		}

		internal PropertyData Find(string name)
		{
			return Properties.Find(p => string.Equals(p.Name, name, StringComparison.OrdinalIgnoreCase));
		}
	}

	public class ManagementObject : ManagementBaseObject
	{
		internal string ClassName;

		public ManagementBaseObject InvokeMethod(string methodName, ManagementBaseObject inParams, object options)
		{
			ManagementBaseObject result = new ManagementBaseObject();
			result["returnValue"] = Cimv2.Invoke(this, methodName, inParams);
			return result;
		}

		public void Dispose()
		{
		}
	}

	public class ManagementClass
	{
		public ManagementClass(string className)
		{
		}

		public ManagementBaseObject GetMethodParameters(string methodName)
		{
			return new ManagementBaseObject();
		}
	}

	public class ManagementObjectCollection : IEnumerable
	{
		internal List<ManagementObject> Items;

		public int Count
		{
			get { return Items.Count; }
		}

		public IEnumerator GetEnumerator()
		{
			return Items.GetEnumerator();
		}
	}

	public class ManagementObjectSearcher
	{
		ManagementScope scope;
		ObjectQuery query;

		public ManagementObjectSearcher(ManagementScope scope, ObjectQuery query)
		{
			this.scope = scope;
			this.query = query;
		}

		// "SELECT * FROM Class [WHERE Property = value]"; the value is compared as text, ignoring case.
		public ManagementObjectCollection Get()
		{
			string host = scope.Path.StartsWith(@"\\") ? scope.Path.TrimStart('\\').Split('\\')[0] : ".";
			if (!Cimv2.IsLocal(host))
				throw new System.Runtime.InteropServices.COMException("The RPC server is unavailable.", unchecked((int)0x800706BA));
			Match m = Regex.Match(query.Text, @"^\s*select\s+\*\s+from\s+(\w+)(?:\s+where\s+(\w+)\s*=\s*(['""]?)(.*?)\3)?\s*$", RegexOptions.IgnoreCase);
			if (!m.Success)
				throw new Exception("Invalid query");
			List<ManagementObject> items = Cimv2.Load(m.Groups[1].Value);
			if (m.Groups[2].Success)
				items = items.FindAll(o =>
				{
					PropertyData p = o.Find(m.Groups[2].Value);
					return p != null && string.Equals(Convert.ToString(p.Value, Globalization.CultureInfo.InvariantCulture), m.Groups[4].Value, StringComparison.OrdinalIgnoreCase);
				});
			return new ManagementObjectCollection { Items = items };
		}
	}
}
