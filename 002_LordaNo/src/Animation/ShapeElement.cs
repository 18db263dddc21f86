/*
 * Any shape element exposes only its ShapeElementTypes value through this interface.
 */
using System;

using PeldeLia;
using PeldeLia.Languages;

namespace LordaNo.Animation
{
	public interface ShapeElement
	{
		ShapeElementTypes Type {get;}
	}
}
