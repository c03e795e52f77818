public enum PhaseControllerTimerMode
{
	RealTime,
	ScaledTime,
	UnscaledTime,
	GameStateDepend,
};

public enum PhaseControllerWorkMode
{
	Once,		// Ничего не делать после завершения
	OnceBack,	// Проиграть в обратном направлении
	Looped,		// Вернуться к началу и повторить
	LoopedBack,	// Лупить между концом и началом
}
