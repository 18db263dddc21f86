using System;

namespace PeldeLia
{
    // HCSize, HCSizeD, HCPoint, HCPointD, HCRectangle and HCRectangleD stood here a second time;
    // they are built once, from Core_Base_Internal_GraphicTypes.cs, which holds every line of them.
}
