// Callers name the log event enums through their namespace, as LogEventTypes.ItemChangeReason.
global using LogEventTypes = Dalnolio.Pokemon.ServerClientShared.Definations.LogEventTypes;
