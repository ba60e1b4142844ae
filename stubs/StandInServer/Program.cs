// PLACEHOLDER: the StatsConst work writes the stand-in server here.
return;
