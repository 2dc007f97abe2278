// Stands in for the ProxyDllTemplate.tpl that Civil 3D ships: the real one runs the subassembly's workflow in the corridor model.
namespace Autodesk.SubassemblyComposer.CivilRuntime
{
	public class %SubassemblyClassName_Proxy%
	{
		static void Say(string call)
		{
			System.Console.WriteLine(call + " %SubassemblyClassName_Proxy% %XamlFileName_Proxy% %Version_Proxy%");
		}

		public void GetLogicalNames() { Say("GetLogicalNames"); }
		public void GetInputParameters() { Say("GetInputParameters"); }
		public void GetOutputParameters() { Say("GetOutputParameters"); }
		public void Draw() { Say("Draw"); }
	}
}
