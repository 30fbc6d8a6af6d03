/// <summary>
/// A liked question and answer pair; two entries with the same ids are the same favorite.
/// </summary>
public class FavoritesEntry
{
	public long questionId;
	public long answerId;

	public FavoritesEntry(long questionId, long answerId)
	{
		this.questionId = questionId;
		this.answerId = answerId;
	}

	public override bool Equals(object obj)
	{
		FavoritesEntry other = obj as FavoritesEntry;
		return other != null && other.questionId == questionId && other.answerId == answerId;
	}

	public override int GetHashCode()
	{
		return questionId.GetHashCode() * 31 + answerId.GetHashCode();
	}

	public override string ToString()
	{
		return string.Format("[question {0}, answer {1}]", questionId, answerId);
	}
}
