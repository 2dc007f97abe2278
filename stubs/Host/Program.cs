// Stands in for Autodesk Civil 3D: loads the subassembly's class by name and calls its four entry points.
class Program
{
	static void Main()
	{
		System.Type type = System.Type.GetType("Subassembly.RStO12_Tafel_3_Zeile_4_V2020_1, Subassembly", true);
		object subassembly = System.Activator.CreateInstance(type);
		foreach (string name in new string[] { "GetLogicalNames", "GetInputParameters", "GetOutputParameters", "Draw" })
			type.GetMethod(name).Invoke(subassembly, null);
	}
}
