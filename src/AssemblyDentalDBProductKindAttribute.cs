using System;

// The product kind names this program's folder of user settings and saved state.
[assembly: WorkParamConfigToolWPF.AssemblyDentalDBProductKind("WorkParamsConfigTool")]

namespace WorkParamConfigToolWPF {
	/// <summary>
	/// Only one instance is allowed per assembly. LoadSettings reads the first one it finds.
	/// </summary>
	[AttributeUsage(AttributeTargets.Assembly, Inherited = false, AllowMultiple = false)]  
	[System.Runtime.InteropServices.ComVisible(true)]
	public class AssemblyDentalDBProductKindAttribute : Attribute {

		String _productKind;
		public String ProductKind {
			get { return _productKind; }
		}
		public AssemblyDentalDBProductKindAttribute(String productKind) {			
			_productKind = productKind;
		}

	}    

}
