using UnityEngine;

/// <summary>
/// One face sprite per card; CardControl finds a field by suit + rank, e.g. "SA" or "H2".
/// </summary>
[System.Serializable]
public class DeckItem
{
    public Sprite SA, SK, SQ, SJ, ST, S9, S8, S7, S6, S5, S4, S3, S2, SW;
    public Sprite CA, CK, CQ, CJ, CT, C9, C8, C7, C6, C5, C4, C3, C2, CW;
    public Sprite DA, DK, DQ, DJ, DT, D9, D8, D7, D6, D5, D4, D3, D2, DW;
    public Sprite HA, HK, HQ, HJ, HT, H9, H8, H7, H6, H5, H4, H3, H2, HW;
}
