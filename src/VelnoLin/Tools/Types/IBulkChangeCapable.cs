using System;

namespace VelnoLin.Tools.Types
{
	/// <summary> Capable of bulk changes </summary>
	public interface IBulkChangeCapable
	{
		/// <summary> Begins the bulk change on the class </summary>
		/// <returns> An disposable to call dispose on when the bulk change is complete </returns>
		IDisposable BeginBulkChange();
	}
}
