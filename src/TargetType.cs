public enum TargetType {
	Self,
	Opponent
}
