
public enum TetrominoType
{
    I, O, T, J, L, S, Z
}
