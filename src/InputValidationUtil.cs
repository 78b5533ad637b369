/// <summary>
/// 入力テキスチェック
/// </summary>
public class InputValidationUtil {

    /// <summary>
    /// キー入力のバリデーション
    /// </summary>
    /// <param name="text">入力済みの文字列</param>
    /// <param name="charIndex">キャレットの位置(文字列中の文字のインデックス)</param>
    /// <param name="nextChar">次に入力された文字</param>
    /// <returns>実際に入力される文字</returns>
    public static char Validate(string text, int charIndex, char nextChar) {
        //文字種:アスキー文字・ひらがな・カタカナ・漢字のみ有効
        //文字種の判定にUnicodeの範囲を使うと結構分かりやすい
        if(
            (nextChar >= 0x20 && nextChar <= 0x7e) ||  //アスキー文字
            (nextChar >= 0x3040 && nextChar <= 0x309f) ||  //ひらがな
            (nextChar >= 0x30a0 && nextChar <= 0x30ff) ||  //カタカナ
            (nextChar >= 0x4e00 && nextChar <= 0x9fbf)     //漢字
        ) {
            return nextChar;
        }

        return '\0'; //不正な文字
    }
}
