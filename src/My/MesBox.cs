/*
 * Thin wrappers over MessageBox that fix the buttons and icon for each purpose; sAskQuestion
 * returns true only when Yes is clicked.
 */
using System.Windows.Forms;

namespace My
{
	public class MesBox
	{
		#region private
		/// <summary>
		/// Error-icon variant, callable only inside this class.
		/// </summary>
		private static void sShow_Intern(string strMessage, string strTitle) 
		{
			MessageBox.Show(strMessage, strTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
		}
		#endregion
		
		#region public
		public static void sShowInfo(string strMessage, string strTitle) 
		{
			MessageBox.Show(strMessage, strTitle, MessageBoxButtons.OK, MessageBoxIcon.Information);
		}
		
		public static bool sAskQuestion (string strMessage, string strTitle) 
		{
			if (DialogResult.Yes == MessageBox.Show(strMessage, strTitle, 
				MessageBoxButtons.YesNo, MessageBoxIcon.Question)) 
			{
				return true;
			}
			return false;
		}
		
		#endregion
	}

}
