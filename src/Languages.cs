/*
 * Global enum of two-letter language codes; EN is first, so it is the default.
 */
using UnityEngine;

public enum Languages
{
    EN,
    RU,
    UR,
    AR,
    ZH,
    DE,
    DA,
    ES,
    FI,
    FR,
    ID,
    HE,
    HI,
    IT,
    JA,
    KO,
    MS,
    NL,
    FL,
    PL,
    PT,
    RO,
    SV,
    TH,
    TR,
    UK,
    VI,
}
