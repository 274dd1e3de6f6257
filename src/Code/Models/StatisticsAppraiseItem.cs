/*
 * Holds one record of figures as plain settable properties: a long id, fourteen int counts and two
 * strings, with no logic or checks beyond type defaults.
 */
namespace WCClient.Code.Models;

public class StatisticsAppraiseItem
{
	public long operatorid { get; set; }

	public int chatcount { get; set; }

	public int validchat { get; set; }

	public int invalidcount { get; set; }

	public int generalcount { get; set; }

	public int goodcount { get; set; }

	public int bestcount { get; set; }

	public int msgcount { get; set; }

	public int vcount { get; set; }

	public int ocount { get; set; }

	public int scorecount { get; set; }

	/// <summary>
	/// Stored as text, so nothing here computes or checks it against the counts.
	/// </summary>
	public string scorerate { get; set; }

	public int scoregood { get; set; }

	public int scoregeneral { get; set; }

	public int scorebad { get; set; }

	public int oscoredcount { get; set; }

	public string oscoredrate { get; set; }
}
