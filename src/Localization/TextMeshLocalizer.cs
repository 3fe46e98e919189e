/*
 * Shows localized text on the TextMesh of its own GameObject and wraps it at a character limit per
 * line. Start fetches the text once. Update polls the current language every frame and fetches
 * again only when it has changed since the last fetch.
 */
using System;
using System.Text;
using TalreLin.Algebra.App;
using UnityEngine;
using Zenject;

namespace TalreLin.Algebra.Localization
{
	public class TextMeshLocalizer : MonoBehaviour
	{
		[Inject]
		private	AppStatusManager 	appStatusManager;
		[Inject]
		private	TextManager		textManager;
		
		public string				Key						= "";
		public bool					m_UseTextMgr			= true;
		/// <summary>
		/// The default of 0 makes every space or newline start a new line, because the width test
		/// in BreakLine then always holds.
		/// </summary>
		public int					NbrMaxCharPerLine;
		private TextManager.Language		m_LastTextMgrLanguage;

		private void Start()
		{
			if ( m_UseTextMgr )
			{
				m_LastTextMgrLanguage = appStatusManager.GetCurrentLanguage();
				SetText(textManager.Get(Key));
			}
		}

		private void Update()
		{
			TextManager.Language	curLang		= appStatusManager.GetCurrentLanguage();
			if ( m_UseTextMgr && curLang != m_LastTextMgrLanguage )
			{
				m_LastTextMgrLanguage		= appStatusManager.GetCurrentLanguage();
				SetText(textManager.Get(Key));
			}
		}

		public void SetText(string _Text)
		{
			string breakedLineText		= BreakLine(_Text, NbrMaxCharPerLine);
			GetComponent<TextMesh>().text = breakedLineText;
		}
		
		public string BreakLine(string text, int maxCharsInLine)
		{
			int lineLength				= 0;
			var builder					= new StringBuilder();
			int numWord					= 1;
			// The words are split ahead of time. numWord points at the word after the next
			// separator, so its length is known before deciding whether to break.
			string[] textSplitted		= text.Split(new [] {' ', '\n'});
			for ( int i = 0; i < text.Length ; ++i )
			{
				var c = text[i];
				int lenNextWord	= 0;
				if ( textSplitted.Length > numWord )
				{
					lenNextWord	= textSplitted[numWord].Length;
				}

				if ( Char.IsWhiteSpace(c) )
				{
					numWord++;
				}
				// At a separator, a new line starts when the current line plus the next word
				// reaches the limit, and the separator itself is dropped. For example, "ab cd"
				// with a limit of 4: at the space, 2 + 2 >= 4, so the output is ab, a line break,
				// cd.
				if( ( Char.IsWhiteSpace(c) || c == '\n' ) && ( lineLength + lenNextWord >= maxCharsInLine ) )
				{					
						AppendLine(builder);
						lineLength = 0;
						continue;
				}
				if ( c == '\n' )
				{
					AppendLine(builder);
					lineLength = 0;
				}
				else
				{
					builder.Append(c);
					lineLength++;
				}
			}
			
			return builder.ToString();
		}
		
		/// <summary>
		/// AppendLine writes Environment.NewLine, not a bare '\n'.
		/// </summary>
		private static StringBuilder AppendLine(StringBuilder builder)
		{
			return builder.AppendLine();
		} 
	}
}
