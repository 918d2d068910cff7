/// <summary>
/// Indices into spawnBlocks' scene arrays; the values follow the arrays' sizes and the fixed
/// indices used in the code.
/// </summary>
public enum PanelType { Intro, MainMenu, Load, Settings, Restart, Options, Info, Purchase }

public enum InfoType { Look, BlockStart, BlockPopping, BlockFinish, BlockBusted, Done }

public enum Levels { ScoreBar, BGAudio, SoundFX }

public enum Specials { Block = 1, Column, Row, Group, BigG, Layer, Slice, Color }

public enum StarType { One, Two, Three }

public enum StarTypes { Star1, Star2, Star3 }

public enum PurchaseOptions { One, Two, Three, Four, Five }

public enum PurchaseImageType { Lives = 11, Coins = 12 }

public enum PurchasePanelType { AddLives = 10 }

public enum GameButtonType { BlockBuster, ColumnBuster, RowBuster, GroupBuster, BigGBuster, LayerBuster, SliceBuster, ColorBuster, Shuffle }

public enum ClipPlayerType { BGOn, BGOff, SoundOn, SoundOff }
