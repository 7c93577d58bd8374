// Stand-in for the SMB client Java class: a share smb://host/share/dir/ is the local folder $VARSMB_ROOT/host/share/dir.
using System;
using System.IO;
using System.Linq;

namespace com.var.smb
{
	public class VaRSMB
	{
		public string[] ListFiles(string smbUrl)
		{
			string rest = smbUrl.StartsWith("smb://", StringComparison.OrdinalIgnoreCase) ? smbUrl.Substring(6) : smbUrl;
			rest = rest.TrimEnd('/');
			string dir = Path.Combine(Environment.GetEnvironmentVariable("VARSMB_ROOT") ?? "", rest);
			if (!Directory.Exists(dir))
				return new string[0];
			return Directory.GetFiles(dir).Select(Path.GetFileName).OrderBy(n => n, StringComparer.Ordinal)
				.Select(n => "smb://" + rest + "/" + n).ToArray();
		}
	}
}
