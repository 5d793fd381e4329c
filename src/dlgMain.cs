namespace TORDEVIA
{
    using System.Windows.Forms;
    
    public partial class dlgMain : System.Windows.Forms.Form
	{
	}
}
