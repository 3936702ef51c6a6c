// Stand-in for the ImageWarp asset's mesh-warp RawImage: keeps the corner offsets; nothing is drawn.
using UnityEngine;

namespace Fenderrio.ImageWarp
{
    public class RawImageWarp : UnityEngine.UI.RawImage
    {
        public Vector3 cornerOffsetTL, cornerOffsetTR, cornerOffsetBL, cornerOffsetBR;
        public void ResetMesh() { cornerOffsetTL = cornerOffsetTR = cornerOffsetBL = cornerOffsetBR = Vector3.zero; }
    }
}
