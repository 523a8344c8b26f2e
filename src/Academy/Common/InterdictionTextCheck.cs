/*
 * Strips simple bracket markup from text, and re-wraps text by inserting newlines at a width
 * counted in half-width units while keeping line-start and line-end punctuation rules. Wrapping
 * reads the input line by line, and every input line, the last included, ends with "\n" in the
 * result.
 */
namespace Academy.Common {
	using System.IO;
	using System.Text;
	using System.Text.RegularExpressions;

	public class InterdictionTextCheck {
		private const RegexOptions OPTIONS = RegexOptions.Singleline;

		public static string RemoveBBCode( string text ) {
			// Each pattern is greedy and Singleline, so it spans from the first opening tag to the
			// last closing tag: "[b]a[/b] x [b]c[/b]" becomes "a[/b] x [b]c".
			text = Regex.Replace( text, @"\[b\](.*)\[\/b\]", "$1", OPTIONS);
			text = Regex.Replace( text, @"\[i\](.*)\[\/i\]", "$1", OPTIONS);
			text = Regex.Replace( text, @"\[u\](.*)\[\/u\]", "$1", OPTIONS);
			text = Regex.Replace( text, @"\[s\](.*)\[\/s\]", "$1", OPTIONS);
			text = Regex.Replace( text, @"\[sub\](.*)\[\/sub\]", "$1", OPTIONS);
			text = Regex.Replace( text, @"\[sup\](.*)\[\/sup\]", "$1", OPTIONS);
			text = Regex.Replace( text, @"\[url=.*?\](.*)\[\/url\]", "$1", OPTIONS);
			// Color tags closed by "[-]" go first; the next pattern strips any remaining
			// six-hex-digit tag alone and keeps everything after it.
			text = Regex.Replace( text, @"\[[0-9a-f]{6}\](.*)\[\-\]", "$1", OPTIONS);
			text = Regex.Replace( text, @"\[[0-9a-f]{6}\](.*)", "$1", OPTIONS);
			return text;
		}
	

		//--------------------------------------------------------
		// （>□<）手動改行関数
		//２－バイト文字を'2'と数えた、指定行数当りの文字数を指定して、
		//改行を挿入した文字を返す（段落毎に先頭に　が付く）
		//--------------------------------------------------------
		public static string InterdictionCheckReturn( string text, int line_break_num ) {
			string return_sentence = string.Empty;
			StringReader srTxt = new StringReader( text );

			//１行ずつ読み込んで挿入する文字数を数える
			char[] CarTbl;
			int LineCounter = 0, ByteCounter=0;
			// UTF-8 byte counts serve as width: one byte counts 1 and three bytes count 2.
			// ByteCounter advances with i, so it always indexes the current character.
			Encoding SJIS = Encoding.GetEncoding("utf-8");
			bool line_head_prohibition = false, mark_up = false;
			char[] LineHeadProhibitionKignsTbl ={ '、', '。', '」', '』', '）', ')', '＞', '】', '〕', '》', '〉', '｝', '〟', '≫', '”'};  //  テーブルの追加
			char[] LineEndProhibitionKignsTbl = {'「', '『', '（', '(', '＜', '【', '〔', '《', '〈', '｛', '"', '≪', '“'};

			while ( srTxt.Peek() > -1 ) {
				string NewBuffer = srTxt.ReadLine();
				
				CarTbl = NewBuffer.ToCharArray();
				LineCounter = 0; ByteCounter = 0;
				for( int i=0; i<CarTbl.Length; i++ ){
						return_sentence += CarTbl[i].ToString();
					
					//  フラグ更新
					if ( CarTbl[i] == '[' ) { mark_up = true; }
					else if ( CarTbl[i] == ']' ) { if ( mark_up ) { mark_up = false; LineCounter--; } }

					// Characters from '[' through the matching ']' add nothing: '[' is skipped,
					// and the decrement at ']' cancels the ']' being counted. mark_up is not reset
					// between lines.
					if ( !mark_up ) {
						//  文字数カウンタ追加
						if ( SJIS.GetByteCount( CarTbl, ByteCounter, 1 ) == 1 ) { LineCounter++; }
						else if ( SJIS.GetByteCount( CarTbl, ByteCounter, 1 ) == 3 ) { LineCounter += 2;
						}

						//行頭禁則
						if ( LineCounter >= 2 * line_break_num || LineCounter >= 2 * line_break_num - 1 ) { 
							// A break is considered once the count reaches 2*line_break_num-1,
							// which is 19 for 10. None is added after a line's last character,
							// because that line already ends in a newline.
							if ( i != CarTbl.Length - 1 ) {
								
								//  禁則判定
								line_head_prohibition = false;
								// No break after an opening bracket or before closing punctuation;
								// the counter keeps growing, so the next character is tested
								// again.
								for ( int j = 0; j < LineEndProhibitionKignsTbl.Length; j++ ) {
									if( CarTbl[i] == LineEndProhibitionKignsTbl[j] ) { line_head_prohibition = true; break; }
								}
								for ( int j = 0; j < LineHeadProhibitionKignsTbl.Length; j++ ) {
									if ( CarTbl[i+1] == LineHeadProhibitionKignsTbl[j] ) { line_head_prohibition = true; break; }
								}
								
								if ( !line_head_prohibition ){
									return_sentence += "\n";
									LineCounter = 0;
								}
							} else {
								LineCounter = 0;
							}
						}
					}
					ByteCounter++;
				}
				return_sentence += "\n";
			}
			return return_sentence;
		}
	}
}
