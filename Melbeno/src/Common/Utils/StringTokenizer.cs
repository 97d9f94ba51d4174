using System;

namespace Melbeno.Common.Utils;

/// <summary>
/// Splits a string into tokens separated by any character in a delimiter set. HasMoreTokens caches
/// where the next token starts, so the following NextToken can skip nothing.
/// </summary>
public class StringTokenizer
{
	private int m_nCurPosition = 0;
	private int m_nNewPosition = 0;
	private int m_nMaxPosition = 0;
	private string m_sData = string.Empty;
	private string m_sDelims = string.Empty;
	private bool m_bRetDelims = false;
	private bool m_bDelimsChanged = false;
	/// <summary>
	/// Low byte of the highest-coded delimiter. Characters whose low byte is above it skip the
	/// IndexOf lookup.
	/// </summary>
	private byte m_btMaxDelimChar = 0;

	private void SetMaxDelimChar()
	{
		if (m_sDelims == "")
		{
			m_btMaxDelimChar = 0;
			return;
		}

		byte btCh = 0;
		for (int n = 0; n < (m_sDelims.Length); n++)
		{
			byte btTest = (byte)m_sDelims[n];
			if (btCh < btTest)
				btCh = btTest;
		}
		m_btMaxDelimChar = btCh;
	}


	public void Init(string sData, string sDelims, bool bReturnDelims = false)
	{
		m_nCurPosition = 0;
		// -1 means no start position is cached from HasMoreTokens.
		m_nNewPosition = -1;
		m_bDelimsChanged = false;
		m_sData = sData;
		m_nMaxPosition = m_sData.Length;
		m_sDelims = sDelims;
		m_bRetDelims = bReturnDelims;
		SetMaxDelimChar();
	}

	public void Init(string sData)
	{
		// The default delimiters are space, tab, the platform newline and form feed (char 12).
		Init(sData, " \t" + Environment.NewLine + Convert.ToChar(12), false);
	}


	private int SkipDelimiters(int nPosition)
	{
		if (m_sDelims == "")
			return nPosition;

		// When delimiters are returned, nothing is skipped. ScanToken then hands each delimiter
		// back as a token.
		while (!m_bRetDelims && nPosition < m_nMaxPosition)
		{
			char c = (char)m_sData[nPosition];
			byte byteChar = (byte)m_sData[nPosition];

			// if no more chars, return
			// if character is greater than highest delimiter value, break immediately
			// if character is not found in the delimieter list, end loop
			if (byteChar > m_btMaxDelimChar
				|| m_sDelims.IndexOf(c) == -1)
				break;

			nPosition++;
		}
		return nPosition;
	}


	private int ScanToken(int nStartPosition)
	{
		int nPosition = nStartPosition;

		while (nPosition < m_nMaxPosition)
		{
			char c = (char)m_sData[nPosition];
			byte byteChar = (byte)c;

			// if no more chars, return
			// if character is greater than highest delimiter value, break immediately
			// if character is not found in the delimieter list, end loop

			if (byteChar <= m_btMaxDelimChar)
			{
				if (m_sDelims.IndexOf(c) >= 0)
					break;
			}

			nPosition++;
		}

		// The scan stopped at once on a delimiter, so it is returned as a one-character token. For
		// "a,b" with "," this gives "a", ",", "b".
		if (m_bRetDelims && nStartPosition == nPosition)
		{
			char c = (char)m_sData[nPosition];
			byte byteChar = (byte)c;

			// if no more chars, return
			// if character is greater than highest delimiter value, break immediate
			// if character is not found in the delimieter list, end loop
			if (byteChar <= m_btMaxDelimChar)
			{
				if (m_sDelims.IndexOf(c) >= 0)
					nPosition++;
			}
		}
		return nPosition;
	}


	public bool HasMoreTokens()
	{
		m_nNewPosition = SkipDelimiters(m_nCurPosition);
		return (m_nNewPosition < m_nMaxPosition);
	}


	public string NextToken(string sDelims = "")
	{
		if (sDelims != "")
		{
			m_sDelims = sDelims;
			m_bDelimsChanged = true;
			SetMaxDelimChar();
		}
		// Reuses the start found by HasMoreTokens unless the delimiters just changed. In that case
		// it skips again with the new set.
		m_nCurPosition = (m_nNewPosition >= 0 && !m_bDelimsChanged) ? m_nNewPosition : SkipDelimiters(m_nCurPosition);
		m_bDelimsChanged = false;
		m_nNewPosition = -1;

		// Once the input is used up, this returns "" on every call.
		if (m_nCurPosition >= m_nMaxPosition)
			return "";

		int nStart = m_nCurPosition;
		m_nCurPosition = ScanToken(m_nCurPosition);

		return m_sData.Substring(nStart, m_nCurPosition - nStart);
	}


	/// <summary>
	/// Counts from the current position without moving it.
	/// </summary>
	public int CountTokens() 
	{
		int nCount = 0;
		int nPosition = m_nCurPosition;
		while (nPosition < m_nMaxPosition)
		{
			nPosition = SkipDelimiters(nPosition);

			if (nPosition >= m_nMaxPosition)
				break;

			nPosition = ScanToken(nPosition);
			nCount++;
		}
		return nCount;
	}
}
