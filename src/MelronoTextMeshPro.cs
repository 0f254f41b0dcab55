/// <summary>
/// The same label as SynTextMeshPro, under the name some prefabs use.
/// </summary>
public class MelronoTextMeshPro : SynTextMeshPro
{
}
