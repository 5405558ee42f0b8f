/// <summary>
/// The ColorBrewer colour schemes a ColorBrewerScale asset is built from: sequential, diverging
/// and qualitative.
/// </summary>
public enum ColorBrewer
{
    YlGn,
    YlGnBu,
    GnBu,
    BuGn,
    PuBuGn,
    PuBu,
    BuPu,
    RdPu,
    PuRd,
    OrRd,
    YlOrRd,
    YlOrBr,
    Purples,
    Blues,
    Greens,
    Oranges,
    Reds,
    Greys,
    PuOr,
    BrBG,
    PRGn,
    PiYG,
    RdBu,
    RdGy,
    RdYlBu,
    Spectral,
    RdYlGn,
    Accent,
    Dark2,
    Paired,
    Pastel1,
    Pastel2,
    Set1,
    Set2,
    Set3
}
