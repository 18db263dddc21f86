/*
 * Implemented by nest items that can be chosen, and says whether multiple choice is allowed.
 */
using PeldeLia;
using PeldeLia.Languages;
using PeldeLia.Utilities;

namespace LordaNo.Controls
{
	public interface INestChoose
	{
		bool AllowMultiChoose {get;}

		bool Chosen {get; set;}
	}
}
