/*
 * Builds, on first use of the class, a proxy assembly from a text template and forwards four
 * parameterless calls to one object created from it by reflection. The static constructor compiles
 * the template when the output DLL is absent or older than the template, then loads the DLL. The
 * DLL sits beside the executing assembly, while the template is read from the executable's folder.
 * All state is static, so every wrapper instance shares one proxy object and one set of method
 * handles.
 */
namespace Subassembly
{
    class RStO12_Tafel_3_Zeile_4_V2020_1
    {
        #region Constructors etc
        #region Static
        /// <summary>
        /// The single object all wrapper instances forward calls to; it stays null if loading
        /// fails.
        /// </summary>
        private static object _subassemblyProxy;
        private static System.Reflection.MethodInfo _DrawMethod;
        private static System.Reflection.MethodInfo _GetLogicalNamesMethod;
        private static System.Reflection.MethodInfo _GetInputParametersMethod;
        private static System.Reflection.MethodInfo _GetOutputParametersMethod;
		static RStO12_Tafel_3_Zeile_4_V2020_1()
        {
			_subassemblyProxy = null;
			_DrawMethod = null;
			_GetLogicalNamesMethod = null;
			_GetInputParametersMethod = null;
			_GetOutputParametersMethod = null;

			string ExecutingPath = System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);
			string _dllFilePath = System.IO.Path.Combine(ExecutingPath, @"16985cdf2f5042a7ac46787afd7159a8_Proxy.dll");

			string ExecutablePath = System.IO.Path.GetDirectoryName(System.Windows.Forms.Application.ExecutablePath);
			string _templateFilePath = System.IO.Path.Combine(ExecutablePath, @"ProxyDllTemplate.tpl");

			// If the DLL exists but the template does not, the constructor returns early without
			// loading the DLL, so all method fields stay null.
			bool doCompile = false;

			//Check whether the dll exists
			if (!System.IO.File.Exists(_dllFilePath))
				doCompile = true;
			else
			{
				//check whether the template code file is newer than the mask dll
				if (System.IO.File.Exists(_templateFilePath))
				{
					System.DateTime DLLWriteDate = System.IO.File.GetLastWriteTime(_dllFilePath);
					System.DateTime TMPFileWriteDate = System.IO.File.GetLastWriteTime(_templateFilePath);

					// Example: a template saved after the DLL was written gives DLLWriteDate <
					// TMPFileWriteDate, so the DLL is rebuilt.
					if (DLLWriteDate < TMPFileWriteDate)
						doCompile = true;
				}
				else
				{
					//The template code files doesn't exist
					return;
				}
			}

			if (doCompile)
			{
				string _codeContent = System.IO.File.ReadAllText(_templateFilePath);

				// These placeholders make the compiled type carry the class name that
				// InitializeMethods looks up.
				_codeContent = _codeContent.Replace("%SubassemblyClassName_Proxy%", "RStO12_Tafel_3_Zeile_4_V2020_1");
				_codeContent = _codeContent.Replace("%XamlFileName_Proxy%", "16985cdf2f5042a7ac46787afd7159a8");
				_codeContent = _codeContent.Replace("%Version_Proxy%", "13.0.1361.0");

				string[] _assembliesReferenced = new string[] { "System.Windows.Forms.dll", "Microsoft.CSharp.dll", "System.dll" };

				// Deleting the old DLL first lets the compiler write a fresh file at the same
				// path.
				if (System.IO.File.Exists(_dllFilePath))
					System.IO.File.Delete(_dllFilePath);

				CompileCodes(_codeContent, _assembliesReferenced, _dllFilePath);
            }

			InitializeMethods(_dllFilePath);
        }

		#region Methods

		private static void InitializeMethods(string dllFile)
		{
			// Any failure here, whether in loading, in finding the type (GetType is told to throw)
			// or in construction, is swallowed, and fields not yet assigned stay null.
			try
			{
				//Create a mask instance
				var _maskAssembly = System.Reflection.Assembly.LoadFrom(dllFile);
				var _maskType = _maskAssembly.GetType(@"Autodesk.SubassemblyComposer.CivilRuntime.RStO12_Tafel_3_Zeile_4_V2020_1", true);

				// Each lookup returns null if the type has no public method with that name.
				_DrawMethod = _maskType.GetMethod("Draw");
				_GetLogicalNamesMethod = _maskType.GetMethod("GetLogicalNames");
				_GetInputParametersMethod = _maskType.GetMethod("GetInputParameters");
				_GetOutputParametersMethod = _maskType.GetMethod("GetOutputParameters");
				_subassemblyProxy = System.Activator.CreateInstance(_maskType);
			}
			catch (System.Exception)
			{

			}
        }

		private static void CompileCodes(string sourceCodes, string[] assembliesReferenced, string outputDLLPath)
		{
			// The third argument requests debug information; with GenerateExecutable false the
			// output is a library.
			var _compileParas = new System.CodeDom.Compiler.CompilerParameters(assembliesReferenced, outputDLLPath, true);
			_compileParas.GenerateExecutable = false;
			using (var _codeDomProvider = new Microsoft.CSharp.CSharpCodeProvider())
			{
				var _compilerResult = _codeDomProvider.CompileAssemblyFromSource(_compileParas, sourceCodes);
				if (_compilerResult.Errors.HasErrors)
				{
					// This exception leaves the static constructor, so the runtime reports it
					// wrapped in a TypeInitializationException.
					throw (new System.ApplicationException("Failed to compile assembly from source!" + _compilerResult.Errors.ToString()));
				}
			}
		}

		#endregion
        #endregion


        #region Methods
        /// <summary>
        /// Each forwarder invokes its reflected method on the shared proxy with no arguments and
        /// discards any return value.
        /// </summary>
        public void Draw() 
        {
            _DrawMethod.Invoke(_subassemblyProxy, null); 
        }
		public void GetLogicalNames() 
        {
            _GetLogicalNamesMethod.Invoke(_subassemblyProxy, null); 
        }
		public void GetOutputParameters() 
        {
            _GetOutputParametersMethod.Invoke(_subassemblyProxy, null); 
        }
		public void GetInputParameters() 
        {
            _GetInputParametersMethod.Invoke(_subassemblyProxy, null); 
        }
		#endregion
        #endregion
    }
}
