public enum ItemsOverrideStage
{
	Base,			// ВНИМАНИЕ! ЭЛЕМЕНТЫ ПЕРЕЧИСЛЕНИЯ ДОЛЖНЫ БЫТЬ ПРОИНДЕКСИРОВАНЫ НА ТОТ СЛУЧАЙ,
				    // ЕСЛИ ИХ ИЗМЕНЯТ ДИЗАЙНЕРЫ (ВЕРОЯТНО, ЧТО ИЗМЕНЯТ). КОД ОСНОВАН НА ПОРЯДКЕ
				    // ЧИСЛЕННОГО ПРЕДСТАВЛЕНИЯ ЭЛЕМЕНТОВ. НЕ УДАЛЯТЬ И НЕ ИЗМЕНЯТЬ БЕЗ ПОНИМАНИЯ,
				    // ЧТО ЧЕГО КАСАЕТСЯ!
     
	ChallengeSession,
	/// <summary>
	/// MAX_ENUM counts the stages; CLEAR_ALL is negative so it never clashes with an index.
	/// </summary>
	LevelSession,
    MAX_ENUM,
    CLEAR_ALL = -1,
};
