/*
 * Pairs display text with an arbitrary tag object; the constructor sets both, and either may be
 * replaced later through its property.
 */
namespace Ixtevik.DTV_X.View.TaskTray
{
	public class TaskListItem
	{

		private string m_text;
		private object m_tag;
		
		public TaskListItem(string text, object tag)
		{
			m_text = text;
			m_tag  = tag;
		}


		public string Text
		{
			get { return m_text; }
			set { m_text = value; }
		}
		public object Tag
		{
			get { return m_tag; }
			set { m_tag = value; }
		}
	}
}
